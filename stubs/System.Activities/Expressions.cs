// Stand-in for Windows Workflow Foundation 4 (System.Activities), which exists only in .NET Framework on Windows:
// the expression activities, with WF4's names and signatures, for the module's net10.0 build.
using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.VisualBasic;

namespace System.Activities.Expressions
{
    /// <summary>
    /// A constant value
    /// </summary>
    public sealed class Literal<T> : CodeActivity<T>
    {
        public Literal()
        {
        }

        public Literal(T value)
        {
            Value = value;
        }

        public T Value { get; set; }

        protected override T Execute(CodeActivityContext context)
        {
            return Value;
        }

        public override string ToString()
        {
            return Value == null ? "null" : Value.ToString();
        }
    }

    /// <summary>
    /// A value computed by a lambda expression over the activity context
    /// </summary>
    public sealed class LambdaValue<TResult> : CodeActivity<TResult>
    {
        private readonly Func<ActivityContext, TResult> m_function;

        public LambdaValue(Expression<Func<ActivityContext, TResult>> lambdaValue)
        {
            m_function = lambdaValue.Compile();
        }

        protected override TResult Execute(CodeActivityContext context)
        {
            return m_function(context);
        }
    }

    /// <summary>
    /// The value of a variable or a delegate argument
    /// </summary>
    internal sealed class VariableValue<T> : CodeActivity<T>
    {
        private readonly object m_location;

        internal VariableValue(object location)
        {
            m_location = location;
        }

        protected override T Execute(CodeActivityContext context)
        {
            return context.GetValue<T>(m_location);
        }
    }
}

namespace Microsoft.VisualBasic.Activities
{
    /// <summary>
    /// A Visual Basic expression, compiled into a function once per text; it sees no workflow variables
    /// </summary>
    public sealed class VisualBasicValue<TResult> : CodeActivity<TResult>
    {
        private static readonly Dictionary<string, Func<object>> s_functions = new Dictionary<string, Func<object>>();

        public VisualBasicValue()
        {
        }

        public VisualBasicValue(string expressionText)
        {
            ExpressionText = expressionText;
        }

        public string ExpressionText { get; set; }

        protected override TResult Execute(CodeActivityContext context)
        {
            return (TResult)Compile(ExpressionText)();
        }

        public override string ToString()
        {
            return ExpressionText;
        }

        private static Func<object> Compile(string expressionText)
        {
            lock (s_functions)
            {
                Func<object> function;
                if (!s_functions.TryGetValue(expressionText, out function))
                {
                    // This stub compiles the text as a standalone Visual Basic function that
                    // imports only System and references only the core libraries, and it ignores
                    // the context. In WF4, the expression also resolves the workflow's variables
                    // and the imports and assembly references the workflow declares.
                    string source = string.Join(Environment.NewLine, "Public Module VisualBasicExpression",
                        "Public Function Evaluate() As Object", "Return " + expressionText, "End Function", "End Module");
                    string frameworkDirectory = Path.GetDirectoryName(typeof(object).Assembly.Location);
                    VisualBasicCompilation compilation = VisualBasicCompilation.Create("VisualBasicExpression" + s_functions.Count,
                        new[] { VisualBasicSyntaxTree.ParseText(source) },
                        new[] { typeof(object).Assembly.Location, Path.Combine(frameworkDirectory, "System.Runtime.dll") }.Select(p => MetadataReference.CreateFromFile(p)),
                        new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary, globalImports: new[] { GlobalImport.Parse("System") }, embedVbCoreRuntime: true));
                    using (MemoryStream image = new MemoryStream())
                    {
                        EmitResult result = compilation.Emit(image);
                        // A compile error surfaces here as an InvalidOperationException on the
                        // first evaluation. WF4 reports it while the workflow is prepared, as a
                        // validation error.
                        if (!result.Success)
                        {
                            throw new InvalidOperationException(string.Join(Environment.NewLine, result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error)));
                        }
                        MethodInfo evaluate = Assembly.Load(image.ToArray()).GetType("VisualBasicExpression").GetMethod("Evaluate");
                        function = (Func<object>)evaluate.CreateDelegate(typeof(Func<object>));
                    }
                    s_functions.Add(expressionText, function);
                }
                return function;
            }
        }
    }
}
