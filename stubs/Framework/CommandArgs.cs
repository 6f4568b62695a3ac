// Plain stand-in of the host workbench: the arguments of a command.
namespace Siemens.Welrator.Hmi.Utah.Framework
{
    /// <summary>A command ID plus an optional parameter and target snap-in.</summary>
    public class CommandArgs
    {
        private readonly string commandID;
        private readonly string targetSnapIn;
        private readonly object parameter;

        public CommandArgs(string commandID, object parameter)
            : this(commandID, null, false, parameter)
        {
        }

        public CommandArgs(string commandID, string targetSnapIn, bool targeted, object parameter)
        {
            this.commandID = commandID;
            this.targetSnapIn = targeted ? targetSnapIn : null;
            this.parameter = parameter;
        }

        /// <summary>The object the command is about (e.g. the type of "ScreenModuleType.Edit").</summary>
        public object Parameter
        {
            get { return parameter; }
        }

        public string CommandID
        {
            get { return commandID; }
        }

        /// <summary>The last dot-part of the ID including the dot, e.g. ".UpdateCommandUI".</summary>
        public string CommandExt
        {
            get
            {
                int dot = commandID == null ? -1 : commandID.LastIndexOf('.');
                return dot < 0 ? string.Empty : commandID.Substring(dot);
            }
        }

        /// <summary>Type name of the only snap-in that gets the command, or null.</summary>
        internal string TargetSnapIn
        {
            get { return targetSnapIn; }
        }
    }

    /// <summary>The "Project.ObjectEdit" command: open an object in its editor.</summary>
    public class ObjectEditCommandArgs : CommandArgs
    {
        private readonly object objectToEdit;
        private readonly string type2Load;

        public ObjectEditCommandArgs(object objectToEdit, string type2Load)
            : base("Project.ObjectEdit", objectToEdit)
        {
            this.objectToEdit = objectToEdit;
            this.type2Load = type2Load;
        }

        public object ObjectToEdit
        {
            get { return objectToEdit; }
        }

        public string Type2Load
        {
            get { return type2Load; }
        }
    }
}
