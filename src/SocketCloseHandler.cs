using System.Net.Sockets;

//连接被对方关闭 (clientSocket.SocketClose)
public delegate void SocketCloseHandler(TcpClient socket);
