/*
 * Animator state behaviour that overrides nothing and adds no callbacks.
 */
using UnityEngine;

public class EmptyStateBehaviour : StateMachineBehaviour
{
}
