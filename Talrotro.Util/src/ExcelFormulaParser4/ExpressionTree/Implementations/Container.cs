/*
 * Operand that holds an ordered list of child members and a separate list of unknown members;
 * adding any unknown clears WellFormed.
 */
using System;
using System.Collections.Generic;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations
{
    [Serializable]
    public class Container : Operand, IContainer
    {
        public Container()
        {
            // Starts true; only AddUnknown or the public setter turns it false, and nothing here
            // turns it back.
            WellFormed = true;
            OpMembers = new List<IBaseExpressionTreeMember>();
            Unknowns = new List<IUnknown>(); 
        }

        public bool WellFormed { get; set; }
        public List<IBaseExpressionTreeMember> OpMembers { get; set; }
        public List<IUnknown> Unknowns { get; set; }

        public void Add(IBaseExpressionTreeMember member)
        {
            // Appends in order and leaves member.Parent untouched.
            OpMembers.Add(member);
        }

        public void AddUnknown(IUnknown member)
        {
            WellFormed = false;
            Unknowns.Add(member);
        }
    }
}
