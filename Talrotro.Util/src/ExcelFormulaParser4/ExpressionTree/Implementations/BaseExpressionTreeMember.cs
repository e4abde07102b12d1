/*
 * Common base for the formula expression tree nodes, holding each node's source Text and a link to
 * the enclosing container.
 */
using System;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;
using System.Xml.Serialization;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations
{
    [Serializable]
    public abstract class BaseExpressionTreeMember : IBaseExpressionTreeMember
    {
        /// <summary>
        /// Left out of XML serialization, so the child-to-container back-link is not followed when
        /// a tree is written.
        /// </summary>
        [XmlIgnore]
        public IContainer Parent
        {
            get;
            set;
        }
        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// Does nothing by default; subclasses may override it.
        /// </summary>
        public virtual void ParseInterior()
        {

        }
    }
}
