// Stand-in for the UnityEngine components the game touches: Camera, colliders (2D overlap is real
// box geometry on the plain transform values), Animator/Animation (state only), and
// AudioSource/AudioClip (no sound device: playing records state).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float depth;
        public float fieldOfView = 60;
        public float orthographicSize = 1;
        public Rect rect = new Rect(0, 0, 1, 1);
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal virtual Vector2 Size { get { return Vector2.zero; } }

        // Axis-aligned boxes from the world position and the scales up the chain.
        public bool IsTouching(Collider2D other)
        {
            // Unity answers from the contacts of the last physics step and takes rotation into
            // account; this stub measures overlap when it is called, and boxes that only share an
            // edge count as touching.
            if (other == null || !isActiveAndEnabled || !other.isActiveAndEnabled)
            {
                return false;
            }
            Vector2 ac;
            Vector2 ah;
            Vector2 bc;
            Vector2 bh;
            Box(out ac, out ah);
            other.Box(out bc, out bh);
            return Math.Abs(ac.x - bc.x) <= ah.x + bh.x && Math.Abs(ac.y - bc.y) <= ah.y + bh.y;
        }

        void Box(out Vector2 center, out Vector2 half)
        {
            float sx = 1;
            float sy = 1;
            for (Transform t = transform; t != null; t = t.parent)
            {
                sx *= t.localScale.x;
                sy *= t.localScale.y;
            }
            Vector3 p = transform.position;
            center = new Vector2(p.x + offset.x * sx, p.y + offset.y * sy);
            half = new Vector2(Math.Abs(Size.x * sx) / 2, Math.Abs(Size.y * sy) / 2);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 Size { get { return size; } }
    }

    public class Animator : Behaviour
    {
        public string state;
        public float normalizedTime;
        public bool playback;
        public float speed = 1;

        public void Play(string stateName)
        {
            state = stateName;
            normalizedTime = 0;
        }

        public void SetFloat(string name, float value)
        {
            // Only a parameter named speed is kept, and it sets Animator.speed itself; Unity's
            // SetFloat sets an animator parameter and leaves speed alone.
            if (name == "speed")
            {
                speed = value;
            }
        }

        public void StartPlayback()
        {
            playback = true;
        }

        public void StopPlayback()
        {
            playback = false;
        }

        public void ForceStateNormalizedTime(float time)
        {
            normalizedTime = time;
        }
    }

    public class Animation : Behaviour
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool mute;
        public AudioClip lastOneShot;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            lastOneShot = clip;
        }
    }
}
