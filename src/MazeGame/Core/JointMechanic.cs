/*
 * Wall joint that adds nothing to WallBaseMechanic.
 */
using General.Extensions;
using MazeGame.Managers;
using UnityEngine;

namespace MazeGame.Core
{
    public class JointMechanic : WallBaseMechanic
    {

    }
}
