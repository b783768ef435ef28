// Stand-in for the TaskScheduler package (Microsoft.Win32.TaskScheduler), whose host, Windows' Task Scheduler, is not
// here: a task's definition with its registration info, triggers and actions.
using System.Collections.ObjectModel;

namespace Microsoft.Win32.TaskScheduler
{
    public class TaskDefinition
    {
        public TaskDefinition()
        {
            RegistrationInfo = new TaskRegistrationInfo();
            Triggers = new TriggerCollection();
            Actions = new ActionCollection();
        }

        public TaskRegistrationInfo RegistrationInfo { get; private set; }

        public TriggerCollection Triggers { get; private set; }

        public ActionCollection Actions { get; private set; }

        /// <summary>
        /// The copy shares its Trigger and Action objects with the source. Editing an action of a
        /// registered or listed definition therefore changes the stored task at once, whereas in
        /// the library only RegisterChanges or registering again does.
        /// </summary>
        internal TaskDefinition Copy()
        {
            var copy = new TaskDefinition();
            copy.RegistrationInfo.Description = RegistrationInfo.Description;
            foreach (Trigger trigger in Triggers)
            {
                copy.Triggers.Add(trigger);
            }
            foreach (Action action in Actions)
            {
                copy.Actions.Add(action);
            }
            return copy;
        }
    }

    public class TaskRegistrationInfo
    {
        public string Description { get; set; }
    }

    public class TriggerCollection : Collection<Trigger>
    {
    }

    public class ActionCollection : Collection<Action>
    {
    }

    public enum TaskActionType
    {
        Execute = 0
    }

    public abstract class Action
    {
        public string Id { get; set; }

        public abstract TaskActionType ActionType { get; }
    }

    /// <summary>
    /// Runs a program with arguments.
    /// </summary>
    public class ExecAction : Action
    {
        public ExecAction(string path, string arguments = null, string workingDirectory = null)
        {
            Path = path;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }

        public string Path { get; set; }

        public string Arguments { get; set; }

        public string WorkingDirectory { get; set; }

        public override TaskActionType ActionType
        {
            get { return TaskActionType.Execute; }
        }
    }
}
