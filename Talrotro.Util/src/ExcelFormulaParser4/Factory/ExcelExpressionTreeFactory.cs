/*
 * Builds tree nodes from an interface type by looking up its concrete class in a type map and
 * calling that class's public parameterless constructor. The constructor found for each requested
 * type is cached per factory, so the map is consulted only the first time a given type is asked
 * for. A missing mapping, or a mapped class without such a constructor, raises
 * ExpressionTreeFactoryException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;

namespace Talrotro.Util.ExcelFormulaParser4.Factory
{
    public class ExcelExpressionTreeFactory : IExpressionTreeFactory
    {
        private readonly Dictionary<Type, Type> _typeMap;
        private readonly Dictionary<Type, ConstructorInfo> _defaultConstructors = new Dictionary<Type, ConstructorInfo>();

        public ExcelExpressionTreeFactory()
            : this(DefaultTypeMap)
        {
        }

        public ExcelExpressionTreeFactory(Dictionary<Type, Type> typeMap)
        {
            _typeMap = typeMap;
        }

        public T Create<T>()
        {
            var tof = typeof(T);
            ConstructorInfo constructor = null;
            
            // Because of this cache, a change to the type map after a type's first Create call has
            // no effect for that type on this factory.
            if (!_defaultConstructors.TryGetValue(tof, out constructor))
            {
                Type actualType;
                if (_typeMap.TryGetValue(tof, out actualType))
                {
                    constructor = actualType.GetConstructor(Type.EmptyTypes);
                    if (constructor != null)
                    {
                        _defaultConstructors.Add(tof, constructor);
                    }
                    else
                    {
                        throw new ExpressionTreeFactoryException(string.Format("Concrete type {0} does not have a default constructor", actualType));
                    }
                }
                else
                {
                    throw new ExpressionTreeFactoryException(string.Format("No known concrete type for specified type {0}", typeof(T)));
                }
                
                
            }

            return (T)constructor.Invoke(new object[]{});
        }

        /// <summary>
        /// The parameterless constructor passes this shared static dictionary itself, so entries
        /// added to or replaced in it apply to every factory built that way, for types it has not
        /// yet cached.
        /// </summary>
        public static Dictionary<Type, Type> DefaultTypeMap = 
            new Dictionary<Type, Type>()
            {
                { typeof(IFunction), typeof(Function) },
                { typeof(IParenthesizedExcelExpression), typeof(ParenthesizedExcelExpression) },
                { typeof(IOperator), typeof(Operator) },
                { typeof(ISimpleOperand), typeof(SimpleOperand) },
                { typeof(ICloseContainer), typeof(CloseContainer) },
                { typeof(IDelimiter), typeof(Delimiter) },
                { typeof(IUnknown), typeof(Unknown) },
                { typeof(ISimpleOperandValue), typeof(SimpleOperandValue) },
            };
    }

    public class ExpressionTreeFactoryException : Exception
    {
        public ExpressionTreeFactoryException(string message) : base(message)
        {
        }
    }
}
