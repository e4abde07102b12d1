// Stand-in for the terminal GraphQL server's input constraint (Talrotro.Terminal.GraphQLServer.Common):
// an input field whose value does not match the pattern is refused before the resolver runs.
using System.Reflection;
using System.Text.RegularExpressions;
using HotChocolate;
using HotChocolate.Types;
using HotChocolate.Types.Descriptors;

namespace Talrotro.Terminal.GraphQLServer.Common;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
public sealed class ConstraintAttribute(string pattern) : InputFieldDescriptorAttribute
{
    public string Pattern { get; } = pattern;

    protected override void OnConfigure(IDescriptorContext context, IInputFieldDescriptor descriptor, MemberInfo member)
        => descriptor.Extend().OnBeforeCreate((_, d) => d.Formatters.Add(new PatternFormatter(d.Name, new Regex(Pattern))));

    private sealed class PatternFormatter(string field, Regex regex) : IInputValueFormatter
    {
        public object? Format(object? runtimeValue)
        {
            if (runtimeValue is string s && !regex.IsMatch(s))
            {
                throw new GraphQLException(ErrorBuilder.New()
                    .SetMessage($"The value of {field} does not match the pattern {regex}.")
                    .SetCode("CONSTRAINT_VIOLATION")
                    .Build());
            }
            return runtimeValue;
        }
    }
}
