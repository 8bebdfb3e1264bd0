/*
 * Ice floor that adds no behaviour to FloorBaseMechanic.
 */
using UnityEngine;

namespace MazeGame.Core
{
    public class FloorIceMechanic : FloorBaseMechanic
    {
    }
}
