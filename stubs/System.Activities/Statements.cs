// Stand-in for Windows Workflow Foundation 4 (System.Activities), which exists only in .NET Framework on Windows:
// the statements a workflow uses to walk a table's rows and show them.
using System.Collections.Generic;

namespace System.Activities.Statements
{
    /// <summary>
    /// Runs its body once for each of the values, one after the other
    /// </summary>
    public sealed class ForEach<T> : NativeActivity
    {
        private readonly Variable<IEnumerator<T>> m_values = new Variable<IEnumerator<T>>();

        public InArgument<IEnumerable<T>> Values { get; set; }

        public ActivityAction<T> Body { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            metadata.AddImplementationVariable(m_values);
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            m_values.Set(context, Values.Get(context).GetEnumerator());
            OnBodyCompleted(context, null);
        }

        private void OnBodyCompleted(NativeActivityContext context, ActivityInstance completedInstance)
        {
            IEnumerator<T> values = m_values.Get(context);
            if (Body != null && Body.Handler != null && values.MoveNext())
            {
                context.ScheduleAction(Body, values.Current, OnBodyCompleted);
            }
        }
    }

    /// <summary>
    /// Writes its text as a line to the console
    /// </summary>
    public sealed class WriteLine : NativeActivity
    {
        public InArgument<string> Text { get; set; }

        protected override void Execute(NativeActivityContext context)
        {
            Console.WriteLine(Text.Get(context));
        }
    }
}
