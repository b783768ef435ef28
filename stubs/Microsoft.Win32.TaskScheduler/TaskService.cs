// Stand-in for the TaskScheduler package (Microsoft.Win32.TaskScheduler), whose host, Windows' Task Scheduler, is not
// here: the service and its root folder, which keep the registered tasks in memory for the life of the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    public class TaskService : IDisposable
    {
        private static readonly TaskFolder root = new TaskFolder();
        private bool disposed;

        public TaskFolder RootFolder
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException("TaskService");
                }
                return root;
            }
        }

        public TaskDefinition NewTask()
        {
            return new TaskDefinition();
        }

        public void Dispose()
        {
            disposed = true;
        }
    }

    public class TaskFolder
    {
        private readonly Dictionary<string, TaskDefinition> tasks = new Dictionary<string, TaskDefinition>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The registered tasks, each with its own copy of the definition: changes count once RegisterChanges is called.
        /// </summary>
        public IEnumerable<Task> AllTasks
        {
            get
            {
                lock (tasks)
                {
                    return tasks.Select(t => new Task(this, t.Key, t.Value.Copy())).ToList();
                }
            }
        }

        /// <summary>
        /// Registers the definition under the name, replacing a task of that name.
        /// </summary>
        public Task RegisterTaskDefinition(string path, TaskDefinition definition)
        {
            lock (tasks)
            {
                tasks[path] = definition.Copy();
            }
            return new Task(this, path, definition);
        }

        public void DeleteTask(string name, bool exceptionOnNotExists)
        {
            bool removed;
            lock (tasks)
            {
                removed = tasks.Remove(name);
            }
            if (!removed && exceptionOnNotExists)
            {
                throw new FileNotFoundException("No task is registered under this name.", name);
            }
        }
    }

    public class Task
    {
        private readonly TaskFolder folder;

        internal Task(TaskFolder folder, string name, TaskDefinition definition)
        {
            this.folder = folder;
            Name = name;
            Definition = definition;
        }

        public string Name { get; private set; }

        public TaskDefinition Definition { get; private set; }

        public void RegisterChanges()
        {
            folder.RegisterTaskDefinition(Name, Definition);
        }
    }
}
