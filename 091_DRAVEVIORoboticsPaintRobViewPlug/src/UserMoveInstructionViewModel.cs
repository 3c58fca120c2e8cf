/*
 * Wraps an editable copy of an Instruction for binding. The constructor builds a new Instruction
 * with the same name and a new Argument for each source argument. Name and Arguments then read and
 * write that copy, so edits never reach the Instruction passed in.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    public class UserMoveInstructionViewModel : BindableBase
    {
        internal Instruction UserMoveInstruction { get; private set; }
        public UserMoveInstructionViewModel(Instruction userMoveInstruction)
        {
            // Each Argument is rebuilt from its Name, Type, Number and Optional values, so the
            // copy shares no Argument objects with the source.
            UserMoveInstruction = new Instruction(userMoveInstruction.Name);
            foreach (var arg in userMoveInstruction.Arguments)
            {
                this.UserMoveInstruction.Arguments.Add(new Argument(arg.Name, arg.Type, arg.Number, arg.Optional));
            }
        }

        public string Name
        {
            get { return UserMoveInstruction.Name; }
            set { UserMoveInstruction.Name = value; }
        }

        public List<Argument> Arguments
        {
            get { return UserMoveInstruction.Arguments; }
            set { UserMoveInstruction.Arguments = value; }
        }
    }
}
