/*
 * When an animator leaves its "Death" state, hides the parent object of the animated object.
 */
using UnityEngine;

public class StateBehaviour : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("Death"))
        {
            animator.transform.parent.gameObject.SetActive(false);
        }
    }
}
