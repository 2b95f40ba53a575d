// Stand-in for Windows Workflow Foundation 4 (System.Activities), which exists only in .NET Framework on Windows:
// a plain single-threaded, synchronous runtime with WF4's names and signatures, for the module's net10.0 build.
// It never cancels nor persists a workflow: WorkflowInvoker runs it to its end.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace System.Activities
{
    public delegate void CompletionCallback(NativeActivityContext context, ActivityInstance completedInstance);

    public delegate void CompletionCallback<TResult>(NativeActivityContext context, ActivityInstance completedInstance, TResult result);

    /// <summary>
    /// A property that activities hand on to the activities they schedule
    /// </summary>
    public interface IExecutionProperty
    {
        void SetupWorkflowThread();
        void CleanupWorkflowThread();
    }

    /// <summary>
    /// Thrown when the workflow tree does not validate
    /// </summary>
    public class InvalidWorkflowException : Exception
    {
        public InvalidWorkflowException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The data an expression could see; this stand-in hands none on
    /// </summary>
    public sealed class WorkflowDataContext
    {
        internal WorkflowDataContext()
        {
        }
    }

    /// <summary>
    /// One run of an activity
    /// </summary>
    public sealed class ActivityInstance
    {
        internal readonly ActivityInstance Parent;
        internal readonly WorkflowExecutor Executor;
        internal readonly Dictionary<object, object> Locations = new Dictionary<object, object>();
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();
        internal Action<NativeActivityContext, ActivityInstance> OnCompleted;
        internal int PendingChildren;

        internal ActivityInstance(Activity activity, ActivityInstance parent, WorkflowExecutor executor)
        {
            Activity = activity;
            Parent = parent;
            Executor = executor;
        }

        public Activity Activity { get; private set; }

        /// <summary>
        /// The value the activity of this instance set to its result, or the default one.
        /// </summary>
        internal TResult GetResult<TResult>(OutArgument<TResult> result)
        {
            object value;
            Locations.TryGetValue(result, out value);
            return value == null ? default(TResult) : (TResult)value;
        }
    }

    /// <summary>
    /// What an activity sees of its instance
    /// </summary>
    public class ActivityContext
    {
        internal ActivityContext(ActivityInstance instance)
        {
            Instance = instance;
        }

        internal ActivityInstance Instance { get; private set; }

        public WorkflowDataContext DataContext
        {
            get { return new WorkflowDataContext(); }
        }

        internal T GetValue<T>(object location)
        {
            return (T)Owner(location).Locations[location];
        }

        internal void SetValue(object location, object value)
        {
            Owner(location).Locations[location] = value;
        }

        /// <summary>
        /// Finds the instance that holds a variable or a delegate argument, walking up from this one.
        /// </summary>
        private ActivityInstance Owner(object location)
        {
            for (ActivityInstance instance = Instance; instance != null; instance = instance.Parent)
            {
                if (instance.Locations.ContainsKey(location))
                {
                    return instance;
                }
            }
            throw new InvalidOperationException(string.Format("'{0}' is not visible from activity '{1}'", location, Instance.Activity.DisplayName));
        }
    }

    public sealed class CodeActivityContext : ActivityContext
    {
        internal CodeActivityContext(ActivityInstance instance) : base(instance)
        {
        }
    }

    public sealed class NativeActivityAbortContext : ActivityContext
    {
        internal NativeActivityAbortContext(ActivityInstance instance, Exception reason) : base(instance)
        {
            Reason = reason;
        }

        public Exception Reason { get; private set; }
    }

    /// <summary>
    /// What a native activity sees of its instance: its properties and the scheduling of its children
    /// </summary>
    public class NativeActivityContext : ActivityContext
    {
        internal NativeActivityContext(ActivityInstance instance) : base(instance)
        {
        }

        public ExecutionProperties Properties
        {
            get { return new ExecutionProperties(Instance); }
        }

        public bool IsCancellationRequested
        {
            get { return false; }
        }

        public void CancelChildren()
        {
        }

        public ActivityInstance ScheduleActivity(Activity activity, CompletionCallback onCompleted = null)
        {
            return Instance.Executor.Schedule(activity, Instance, onCompleted == null ? null : new Action<NativeActivityContext, ActivityInstance>(onCompleted), null);
        }

        public ActivityInstance ScheduleActivity<TResult>(Activity<TResult> activity, CompletionCallback<TResult> onCompleted = null)
        {
            return Instance.Executor.Schedule(activity, Instance, onCompleted == null ? null : new Action<NativeActivityContext, ActivityInstance>(
                (context, completed) => onCompleted(context, completed, completed.GetResult(activity.Result))), null);
        }

        public ActivityInstance ScheduleAction<T>(ActivityAction<T> activityAction, T argument, CompletionCallback onCompleted = null)
        {
            return Instance.Executor.Schedule(activityAction.Handler, Instance, onCompleted == null ? null : new Action<NativeActivityContext, ActivityInstance>(onCompleted),
                handler => handler.Locations[activityAction.Argument] = argument);
        }
    }

    /// <summary>
    /// The execution properties an instance added, found by it and its descendants, nearest first
    /// </summary>
    public sealed class ExecutionProperties
    {
        private readonly ActivityInstance m_instance;

        internal ExecutionProperties(ActivityInstance instance)
        {
            m_instance = instance;
        }

        public void Add(string name, object property)
        {
            m_instance.Properties.Add(name, property);
        }

        public object Find(string name)
        {
            for (ActivityInstance instance = m_instance; instance != null; instance = instance.Parent)
            {
                object property;
                if (instance.Properties.TryGetValue(name, out property))
                {
                    return property;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// What an activity declares when the workflow is prepared
    /// </summary>
    public struct NativeActivityMetadata
    {
        private readonly Activity m_activity;
        private readonly List<string> m_errors;

        internal NativeActivityMetadata(Activity activity, List<string> errors)
        {
            m_activity = activity;
            m_errors = errors;
        }

        public void SetChildrenCollection(Collection<Activity> children)
        {
            AddDistinct(m_activity.m_children, children);
        }

        public void SetVariablesCollection(Collection<Variable> variables)
        {
            AddDistinct(m_activity.m_variables, variables);
        }

        public void AddImplementationVariable(Variable variable)
        {
            AddDistinct(m_activity.m_variables, new[] { variable });
        }

        public void AddValidationError(string message)
        {
            m_errors.Add(string.Format("'{0}': {1}", m_activity.DisplayName, message));
        }

        /// <summary>
        /// Declares the public properties of the activity, as WF4 reflects them: activities and
        /// collections of activities as children, delegates' handlers as children, collections of variables as variables.
        /// </summary>
        internal void AddPublicMembers()
        {
            foreach (PropertyInfo property in m_activity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = property.GetIndexParameters().Length == 0 ? property.GetValue(m_activity) : null;
                ActivityDelegate activityDelegate = value as ActivityDelegate;
                if (activityDelegate != null)
                {
                    value = activityDelegate.Handler;
                }
                if (value is Activity)
                {
                    AddDistinct(m_activity.m_children, new[] { (Activity)value });
                }
                else if (value is IEnumerable<Activity>)
                {
                    AddDistinct(m_activity.m_children, (IEnumerable<Activity>)value);
                }
                else if (value is IEnumerable<Variable>)
                {
                    AddDistinct(m_activity.m_variables, (IEnumerable<Variable>)value);
                }
            }
        }

        private static void AddDistinct<T>(List<T> list, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                if (item != null && !list.Contains(item))
                {
                    list.Add(item);
                }
            }
        }
    }

    public static class WorkflowInspectionServices
    {
        /// <summary>
        /// Gets the children the activity declared when the workflow was prepared.
        /// </summary>
        public static IEnumerable<Activity> GetActivities(Activity activity)
        {
            return activity.m_children.ToList();
        }
    }

    /// <summary>
    /// Runs a workflow to its end on the calling thread
    /// </summary>
    public static class WorkflowInvoker
    {
        /// <summary>
        /// Runs the workflow and returns the root's out arguments by name.
        /// </summary>
        public static IDictionary<string, object> Invoke(Activity workflow)
        {
            ActivityInstance root = new WorkflowExecutor().Run(workflow);
            Dictionary<string, object> outputs = new Dictionary<string, object>();
            foreach (PropertyInfo property in workflow.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(OutArgument<>))
                {
                    object value;
                    Type type = property.PropertyType.GetGenericArguments()[0];
                    root.Locations.TryGetValue(property.GetValue(workflow), out value);
                    outputs[property.Name] = value ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
                }
            }
            return outputs;
        }

        /// <summary>
        /// Runs the workflow and returns its result.
        /// </summary>
        public static TResult Invoke<TResult>(Activity<TResult> workflow)
        {
            return new WorkflowExecutor().Run(workflow).GetResult(workflow.Result);
        }
    }

    /// <summary>
    /// Prepares a workflow tree, then runs its instances from a queue of work items
    /// </summary>
    internal sealed class WorkflowExecutor
    {
        private readonly Queue<Action> m_work = new Queue<Action>();
        private readonly List<ActivityInstance> m_running = new List<ActivityInstance>();

        internal ActivityInstance Run(Activity root)
        {
            List<string> errors = new List<string>();
            root.Parent = null;
            root.Id = "1";
            Prepare(root, errors);
            if (errors.Count > 0)
            {
                throw new InvalidWorkflowException("The following errors were encountered while processing the workflow tree:"
                    + string.Concat(errors.Select(e => Environment.NewLine + e)));
            }
            ActivityInstance instance = Schedule(root, null, null, null);
            try
            {
                while (m_work.Count > 0)
                {
                    m_work.Dequeue()();
                }
            }
            catch (Exception reason)
            {
                foreach (ActivityInstance running in Enumerable.Reverse(m_running).ToList())
                {
                    running.Activity.InternalAbort(running, reason);
                }
                throw;
            }
            return instance;
        }

        /// <summary>
        /// Walks the tree top-down: an activity gets its parent and id, empty arguments where none is bound,
        /// then declares its children and variables, then its children follow.
        /// </summary>
        private static void Prepare(Activity activity, List<string> errors)
        {
            activity.m_children.Clear();
            activity.m_variables.Clear();
            foreach (PropertyInfo property in activity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (typeof(Argument).IsAssignableFrom(property.PropertyType) && !property.PropertyType.IsAbstract
                    && property.CanWrite && property.GetValue(activity) == null)
                {
                    property.SetValue(activity, Activator.CreateInstance(property.PropertyType));
                }
            }
            activity.InternalCacheMetadata(new NativeActivityMetadata(activity, errors));
            int index = 0;
            foreach (Activity child in activity.m_children)
            {
                child.Parent = activity;
                child.Id = activity.Id + "." + ++index;
                Prepare(child, errors);
            }
        }

        internal ActivityInstance Schedule(Activity activity, ActivityInstance parent, Action<NativeActivityContext, ActivityInstance> onCompleted, Action<ActivityInstance> initialize)
        {
            ActivityInstance instance = new ActivityInstance(activity, parent, this) { OnCompleted = onCompleted };
            if (parent != null)
            {
                parent.PendingChildren++;
            }
            m_running.Add(instance);
            m_work.Enqueue(() =>
            {
                if (initialize != null)
                {
                    initialize(instance);
                }
                foreach (Variable variable in activity.m_variables)
                {
                    instance.Locations[variable] = variable.GetDefault(new ActivityContext(instance));
                }
                Run(instance, () => activity.InternalExecute(instance));
            });
            return instance;
        }

        /// <summary>
        /// Runs Execute or a callback of the instance; it completes once that has returned and none of its children is pending.
        /// </summary>
        private void Run(ActivityInstance instance, Action work)
        {
            work();
            if (instance.PendingChildren == 0)
            {
                m_running.Remove(instance);
                ActivityInstance parent = instance.Parent;
                if (parent != null)
                {
                    m_work.Enqueue(() =>
                    {
                        parent.PendingChildren--;
                        Run(parent, () =>
                        {
                            if (instance.OnCompleted != null)
                            {
                                instance.OnCompleted(new NativeActivityContext(parent), instance);
                            }
                        });
                    });
                }
            }
        }
    }
}
