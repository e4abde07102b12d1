/*
 * Delegate types for callbacks that take three or four values and one argument by reference.
 */
namespace Talrotro.Util.Threading
{
    public delegate TResult FuncRef<T1, T2, T3, TRef, TResult>(T1 arg1, T2 arg2, T3 arg3, ref TRef argRef);

    public delegate TResult FuncRef<T1, T2, T3, T4, TRef, TResult>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, ref TRef argRef);
}
