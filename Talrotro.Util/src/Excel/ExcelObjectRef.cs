/*
 * Wraps one Excel interop object so a using block can release it. Equality compares the wrapped
 * reference. Disposal first closes Excel without prompts when the wrapped type is the application
 * itself.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace Talrotro.Util.Excel
{
    public struct ExcelObjectRef<OBJ> : IDisposable where  OBJ : class
    {
        private OBJ _objectRef;

        public ExcelObjectRef(OBJ objectRef)
        {
            _objectRef = objectRef;
        }

        private void SetReference(ref OBJ objectRef)
        {
            _objectRef = objectRef;
        }

        private void ReleaseReference()
        {
            // A default-constructed struct holds null, so disposing it does nothing.
            if (_objectRef != null)
            {
                // This tests the type argument, not the runtime object, so an Application is quit
                // only when wrapped as ExcelObjectRef<Application>. Alerts are switched off first
                // so Quit does not stop on a prompt.
                if (typeof(OBJ) == typeof(Application))
                {
                    ((Application) (object) _objectRef).DisplayAlerts = false;
                    ((Application) (object) _objectRef).Quit();
                }
                ExcelUtil.Release(ref _objectRef);
            }
        }

        public OBJ Ref
        {
            get { return _objectRef; }
        }

        public void Access(Action<OBJ> accessHandler)
        {
            accessHandler(_objectRef);
        }

        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                return _objectRef == ((ExcelObjectRef<OBJ>)obj)._objectRef;
            }
            else
                return _objectRef == null;
        }

        public static bool operator ==(ExcelObjectRef<OBJ> obj1, ExcelObjectRef<OBJ> obj2)
        {
            // Two wrappers are equal only when they hold the same object instance.
            return obj1._objectRef == obj2._objectRef;
        }

        public static bool operator !=(ExcelObjectRef<OBJ> obj1, ExcelObjectRef<OBJ> obj2)
        {
            return !(obj1 == obj2);
        }

        #region IDisposable Members

        public void Dispose()
        {
           ReleaseReference();
        }

        #endregion
    }
}
