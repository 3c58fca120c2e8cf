/*
 * OnGraphicPick bundles the picked project object and position into a tuple and raises the static
 * GraphicPick event, when it has subscribers.
 */
using DRAVEVIO.Robotics.Math;
using DRAVEVIO.Robotics.RobotStudio;
using System;

namespace RobotStudio.API.Internal
{
    public static class GuiServices
    {
        public static event EventHandler<Tuple<ProjectObject, Vector3>> GraphicPick;

        public static void OnGraphicPick(object sender, ProjectObject obj, Vector3 pos)
        {
            var eh = GraphicPick;
            if (eh != null)
                eh(sender, Tuple.Create(obj, pos));
        }
    }
}
