/*
 * Serializable pair of a time value and a swipe direction for one recorded input.
 */
using MazeGame.Core;
using UnityEngine;

[System.Serializable]
public class InputMovementData
{
    public float timeStep;
    public SwipeDirection moveTo;
}
