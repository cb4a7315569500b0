using System.Net.Sockets;

//连接出错
public delegate void Event_Socket_Error(TcpClient socket, string error);
