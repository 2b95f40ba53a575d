// Stand-in for Windows Workflow Foundation 4 (System.Activities), which exists only in .NET Framework on Windows:
// the activity base classes, with WF4's names and signatures, for the module's net10.0 build.
using System.Collections.Generic;
using System.Activities.Expressions;

namespace System.Activities
{
    /// <summary>
    /// An activity: a unit of work of a workflow
    /// </summary>
    public abstract class Activity
    {
        private string m_displayName;

        /// <summary>
        /// The children and the variables this activity declared when the workflow was prepared
        /// </summary>
        internal readonly List<Activity> m_children = new List<Activity>();
        internal readonly List<Variable> m_variables = new List<Variable>();

        public string DisplayName
        {
            get { return m_displayName ?? GetType().Name; }
            set { m_displayName = value; }
        }

        public string Id { get; internal set; }

        internal Activity Parent { get; set; }

        internal virtual void InternalCacheMetadata(NativeActivityMetadata metadata)
        {
            metadata.AddPublicMembers();
        }

        internal abstract void InternalExecute(ActivityInstance instance);

        internal virtual void InternalAbort(ActivityInstance instance, Exception reason)
        {
        }
    }

    /// <summary>
    /// An activity with a result
    /// </summary>
    public abstract class Activity<TResult> : Activity
    {
        public OutArgument<TResult> Result { get; set; }

        /// <summary>
        /// Evaluates this activity as the expression of an argument or a variable's default.
        /// </summary>
        internal virtual TResult Evaluate(ActivityContext context)
        {
            return WorkflowInvoker.Invoke(this);
        }

        public static implicit operator Activity<TResult>(TResult constValue)
        {
            return new Literal<TResult>(constValue);
        }
    }

    /// <summary>
    /// An activity that runs its own logic and schedules its children
    /// </summary>
    public abstract class NativeActivity : Activity
    {
        protected abstract void Execute(NativeActivityContext context);

        protected virtual void CacheMetadata(NativeActivityMetadata metadata)
        {
            metadata.AddPublicMembers();
        }

        protected virtual void Cancel(NativeActivityContext context)
        {
        }

        protected virtual void Abort(NativeActivityAbortContext context)
        {
        }

        protected virtual bool CanInduceIdle
        {
            get { return false; }
        }

        internal override void InternalCacheMetadata(NativeActivityMetadata metadata)
        {
            CacheMetadata(metadata);
        }

        internal override void InternalExecute(ActivityInstance instance)
        {
            Execute(new NativeActivityContext(instance));
        }

        internal override void InternalAbort(ActivityInstance instance, Exception reason)
        {
            Abort(new NativeActivityAbortContext(instance, reason));
        }
    }

    /// <summary>
    /// A native activity with a result
    /// </summary>
    public abstract class NativeActivity<TResult> : Activity<TResult>
    {
        protected abstract void Execute(NativeActivityContext context);

        protected virtual void CacheMetadata(NativeActivityMetadata metadata)
        {
            metadata.AddPublicMembers();
        }

        protected virtual void Cancel(NativeActivityContext context)
        {
        }

        protected virtual void Abort(NativeActivityAbortContext context)
        {
        }

        protected virtual bool CanInduceIdle
        {
            get { return false; }
        }

        internal override void InternalCacheMetadata(NativeActivityMetadata metadata)
        {
            CacheMetadata(metadata);
        }

        internal override void InternalExecute(ActivityInstance instance)
        {
            Execute(new NativeActivityContext(instance));
        }

        internal override void InternalAbort(ActivityInstance instance, Exception reason)
        {
            Abort(new NativeActivityAbortContext(instance, reason));
        }
    }

    /// <summary>
    /// An activity that computes its result at once
    /// </summary>
    public abstract class CodeActivity<TResult> : Activity<TResult>
    {
        protected abstract TResult Execute(CodeActivityContext context);

        internal override TResult Evaluate(ActivityContext context)
        {
            return Execute(new CodeActivityContext(context.Instance));
        }

        internal override void InternalExecute(ActivityInstance instance)
        {
            CodeActivityContext context = new CodeActivityContext(instance);
            Result.Set(context, Execute(context));
        }
    }
}
