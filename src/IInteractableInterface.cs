/*
 * Contract for objects that can be used and give their distance from a 2D point.
 */
using UnityEngine;

public interface IInteractableInterface
{
    void UseItem(bool fromPlayer);

    float Distance(Vector2 fromPosition);
}
