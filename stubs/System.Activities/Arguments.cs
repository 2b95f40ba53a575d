// Stand-in for Windows Workflow Foundation 4 (System.Activities), which exists only in .NET Framework on Windows:
// arguments, variables and delegates, with WF4's names and signatures, for the module's net10.0 build.
using System.Activities.Expressions;
using System.Linq.Expressions;

namespace System.Activities
{
    /// <summary>
    /// A value that flows into or out of an activity
    /// </summary>
    public abstract class Argument
    {
    }

    /// <summary>
    /// A value that flows into an activity, evaluated from its expression when the activity reads it
    /// </summary>
    public sealed class InArgument<T> : Argument
    {
        public InArgument()
        {
        }

        public InArgument(T constValue) : this(new Literal<T>(constValue))
        {
        }

        public InArgument(Variable variable) : this(new VariableValue<T>(variable))
        {
        }

        public InArgument(DelegateArgument delegateArgument) : this(new VariableValue<T>(delegateArgument))
        {
        }

        public InArgument(Expression<Func<ActivityContext, T>> expression) : this(new LambdaValue<T>(expression))
        {
        }

        public InArgument(Activity<T> expression)
        {
            Expression = expression;
        }

        public Activity<T> Expression { get; set; }

        public T Get(ActivityContext context)
        {
            return Expression == null ? default(T) : Expression.Evaluate(context);
        }

        public static implicit operator InArgument<T>(T constValue)
        {
            return new InArgument<T>(constValue);
        }

        public static implicit operator InArgument<T>(Variable variable)
        {
            return new InArgument<T>(variable);
        }

        public static implicit operator InArgument<T>(DelegateArgument delegateArgument)
        {
            return new InArgument<T>(delegateArgument);
        }

        public static implicit operator InArgument<T>(Activity<T> expression)
        {
            return new InArgument<T>(expression);
        }
    }

    /// <summary>
    /// A value that flows out of an activity: kept by the activity's instance, and set to the variable it is bound to
    /// </summary>
    public sealed class OutArgument<T> : Argument
    {
        private readonly object m_target;

        public OutArgument()
        {
        }

        public OutArgument(Variable variable)
        {
            m_target = variable;
        }

        public OutArgument(DelegateArgument delegateArgument)
        {
            m_target = delegateArgument;
        }

        public void Set(ActivityContext context, T value)
        {
            context.Instance.Locations[this] = value;
            if (m_target != null)
            {
                context.SetValue(m_target, value);
            }
        }

        public static implicit operator OutArgument<T>(Variable variable)
        {
            return new OutArgument<T>(variable);
        }

        public static implicit operator OutArgument<T>(DelegateArgument delegateArgument)
        {
            return new OutArgument<T>(delegateArgument);
        }
    }

    /// <summary>
    /// A variable, living in the instance of the activity that declares it
    /// </summary>
    public abstract class Variable
    {
        public string Name { get; set; }

        internal abstract object GetDefault(ActivityContext context);
    }

    /// <summary>
    /// A typed variable that starts from its Default
    /// </summary>
    public sealed class Variable<T> : Variable
    {
        public Variable()
        {
        }

        public Variable(string name)
        {
            Name = name;
        }

        public Activity<T> Default { get; set; }

        public T Get(ActivityContext context)
        {
            return context.GetValue<T>(this);
        }

        public void Set(ActivityContext context, T value)
        {
            context.SetValue(this, value);
        }

        internal override object GetDefault(ActivityContext context)
        {
            return Default == null ? default(T) : Default.Evaluate(context);
        }
    }

    /// <summary>
    /// An argument that a delegate hands to its handler
    /// </summary>
    public abstract class DelegateArgument
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A typed argument that a delegate hands to its handler
    /// </summary>
    public sealed class DelegateInArgument<T> : DelegateArgument
    {
        public DelegateInArgument()
        {
        }

        public DelegateInArgument(string name)
        {
            Name = name;
        }

        public T Get(ActivityContext context)
        {
            return context.GetValue<T>(this);
        }
    }

    /// <summary>
    /// An activity handler that is scheduled with arguments
    /// </summary>
    public abstract class ActivityDelegate
    {
        public Activity Handler { get; set; }
    }

    /// <summary>
    /// A handler that is scheduled with one argument
    /// </summary>
    public sealed class ActivityAction<T> : ActivityDelegate
    {
        public DelegateInArgument<T> Argument { get; set; }
    }
}
