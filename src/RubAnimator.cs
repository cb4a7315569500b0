/*
 * Test behaviour that holds an Animator in playback mode and, on each press of the test button,
 * sets the current state to normalized time rate and then adds 0.01 to rate.
 */
using UnityEngine;


public class RubAnimator : MonoBehaviour
{
    Animator animator;

    public float rate = 0.1f;

    // Use this for initialization
    void Start()
    {
        animator = GetComponent<Animator>();
        animator.StartPlayback();
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 100, 100), "test"))
        {
            print("aaa");
            Animation anim = new Animation();

            animator.ForceStateNormalizedTime(rate);

            rate += 0.01f;
        }
        if (GUI.Button(new Rect(100, 0, 100, 100), "test1"))
        {
        }
    }
}
