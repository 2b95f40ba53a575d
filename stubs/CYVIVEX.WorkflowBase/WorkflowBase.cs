// Stand-in for the CYVIVEX platform (CYVIVEX.WorkflowBase), which can't be had here:
// only the members the OLE DB module uses.
using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CYVIVEX.WorkflowBase
{
    /// <summary>
    /// Marks an activity of the CYVIVEX platform
    /// </summary>
    public interface IUBIKActivity
    {
    }

    /// <summary>
    /// Marks an activity of the CYVIVEX platform that holds other activities
    /// </summary>
    public interface IUBIKNestableActivity
    {
    }

    /// <summary>
    /// Base of the CYVIVEX native activities
    /// </summary>
    /// <typeparam name="T">The result type</typeparam>
    public abstract class CYVIVEXNativeActivity<T> : NativeActivity<T>, IUBIKActivity
    {
        /// <summary>
        /// Gets the children of this activity whose type is exactly the given one.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The children of that type.</returns>
        protected IEnumerable<Activity> GetChildActivities(Type type)
        {
            return WorkflowInspectionServices.GetActivities(this).Where(a => a.GetType() == type).ToList();
        }
    }

    /// <summary>
    /// Evaluates expressions for the activities
    /// </summary>
    public static class Invoker
    {
        /// <summary>
        /// Evaluates the expression and returns its value.
        /// </summary>
        public static TResult Evaluate<TInput, TResult>(TInput input, Activity<TResult> expression, List<Assembly> references, WorkflowDataContext dataContext)
        {
            return WorkflowInvoker.Invoke(expression);
        }
    }
}

namespace CYVIVEX.WorkflowBase.Attributes
{
    /// <summary>
    /// The toolbox category of an activity
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class Category : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Category"/> class.
        /// </summary>
        /// <param name="category">The category.</param>
        public Category(string category)
        {
            Name = category;
        }

        /// <summary>
        /// Gets the name of the category.
        /// </summary>
        public string Name { get; private set; }
    }
}

namespace CYVIVEX.WorkflowBase.Activities.Interface
{
    /// <summary>
    /// Base of the execution properties that the activities hand on to their children
    /// </summary>
    /// <typeparam name="T">The type of the value the property holds</typeparam>
    public abstract class NestedExecutionProperty<T>
    {
        /// <summary>
        /// Called before the workflow thread runs the activities within the property's scope.
        /// </summary>
        public virtual void SetupWorkflowThread()
        {
        }

        /// <summary>
        /// Called after the workflow thread ran the activities within the property's scope.
        /// </summary>
        public virtual void CleanupWorkflowThread()
        {
        }
    }
}
