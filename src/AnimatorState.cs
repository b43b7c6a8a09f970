/*
 * Four progress states, None through Finish, numbered zero to three.
 */
using UnityEngine;

public enum AnimatorState
{
    None = 0,
    Waiting = 1,
    Running = 2,
    Finish = 3
}
