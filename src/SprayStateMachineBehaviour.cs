/*
 * On entering the state machine, sets SprayNum to a random 1..4, since the upper bound is
 * exclusive.
 */
using UnityEngine;

public class SprayStateMachineBehaviour : StateMachineBehaviour
{
  override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
  {
    animator.SetInteger("SprayNum", Random.Range(1, 5));
  }
}
