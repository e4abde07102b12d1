// Stand-in for the terminal's fields service (FLDS) proxy: the asynchronous (Begin/End) client the
// tools use. It answers from the field catalogue file FieldsCatalogue.txt on a worker thread, as
// the real remote service does.
using System;
using System.Threading;
using NLog;

namespace Talrotro.Api.FieldsProxy
{
    public interface IFieldsServiceProxy : IDisposable
    {
        IAsyncResult BeginCategorySearch(CategorySearchSpecification spec, AsyncCallback callback, object state);
        FieldsServiceDesktopResponse EndCategorySearch(IAsyncResult result);
        IAsyncResult BeginFieldsSearch(FieldsSearchSpecification spec, AsyncCallback callback, object state);
        FieldsServiceDesktopResponse EndFieldsSearch(IAsyncResult result);
        IAsyncResult BeginFieldsLookup(FieldLookupSpecification spec, AsyncCallback callback, object state);
        FieldsServiceDesktopResponse EndFieldsLookup(IAsyncResult result);
    }

    public static class FieldServiceProxyFactory
    {
        /// <summary>
        /// The catalogue file is FieldsCatalogue.txt in the program's folder, or the file named by the
        /// environment variable TALROTRO_FIELDS_CATALOGUE.
        /// </summary>
        public static IFieldsServiceProxy GetFieldsServiceProxy(bool desktop)
        {
            return new FieldsServiceProxy(FieldCatalogue.Load(FieldCatalogue.DefaultPath()));
        }
    }

    internal sealed class FieldsServiceProxy : IFieldsServiceProxy
    {
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();
        private readonly FieldCatalogue _catalogue;
        private bool _disposed;

        public FieldsServiceProxy(FieldCatalogue catalogue)
        {
            _catalogue = catalogue;
        }

        public IAsyncResult BeginCategorySearch(CategorySearchSpecification spec, AsyncCallback callback, object state)
        {
            LOGGER.Info("CategorySearch root={0} text='{1}' content={2} filter={3}", spec.BaseSearchSpec.RootCategory,
                spec.BaseSearchSpec.FilterString, Describe(spec.BaseSearchSpec.ContentFilter), FieldCatalogue.Describe(spec.BaseSearchSpec.PropertyFilter));
            return Start(() => _catalogue.CategorySearch(spec.BaseSearchSpec), callback, state);
        }

        public FieldsServiceDesktopResponse EndCategorySearch(IAsyncResult result) { return End(result); }

        public IAsyncResult BeginFieldsSearch(FieldsSearchSpecification spec, AsyncCallback callback, object state)
        {
            LOGGER.Info("FieldsSearch root={0} text='{1}' offset={2} content={3} filter={4}", spec.BaseSearchSpec.RootCategory,
                spec.BaseSearchSpec.FilterString, spec.BaseSearchSpec.Window == null ? 0 : spec.BaseSearchSpec.Window.Offset,
                Describe(spec.BaseSearchSpec.ContentFilter), FieldCatalogue.Describe(spec.BaseSearchSpec.PropertyFilter));
            return Start(() => _catalogue.FieldsSearch(spec.BaseSearchSpec), callback, state);
        }

        public FieldsServiceDesktopResponse EndFieldsSearch(IAsyncResult result) { return End(result); }

        public IAsyncResult BeginFieldsLookup(FieldLookupSpecification spec, AsyncCallback callback, object state)
        {
            return Start(() => _catalogue.Lookup(spec), callback, state);
        }

        public FieldsServiceDesktopResponse EndFieldsLookup(IAsyncResult result) { return End(result); }

        public void Dispose()
        {
            _disposed = true;
        }

        private static string Describe(ContentFilter[] filters)
        {
            return filters == null ? "none" : string.Join(",", Array.ConvertAll(filters, f => f.ToString()));
        }

        private IAsyncResult Start(Func<FieldsServiceDesktopResponse> work, AsyncCallback callback, object state)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("FieldsServiceProxy");
            }
            var ar = new ServiceAsyncResult(state);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    ar.Response = work();
                }
                catch (Exception e)
                {
                    ar.Error = e;
                }
                ar.Complete();
                if (callback != null)
                {
                    callback(ar);
                }
            });
            return ar;
        }

        private static FieldsServiceDesktopResponse End(IAsyncResult result)
        {
            var ar = (ServiceAsyncResult)result;
            ar.AsyncWaitHandle.WaitOne();
            if (ar.Error != null)
            {
                throw new InvalidOperationException("Fields service request failed", ar.Error);
            }
            return ar.Response;
        }

        private sealed class ServiceAsyncResult : IAsyncResult
        {
            private readonly ManualResetEvent _done = new ManualResetEvent(false);

            public ServiceAsyncResult(object state) { AsyncState = state; }

            public FieldsServiceDesktopResponse Response;
            public Exception Error;
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return _done; } }
            public bool CompletedSynchronously { get { return false; } }
            public bool IsCompleted { get; private set; }

            public void Complete()
            {
                IsCompleted = true;
                _done.Set();
            }
        }
    }
}
