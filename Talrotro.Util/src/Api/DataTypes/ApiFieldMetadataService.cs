/*
 * Hands out a lazily created ApiFieldFactory and reports itself as an available local API
 * database. The constructor ignores its folder and encoding arguments and starts with no factory.
 */
using System.Text;
using Talrotro.Util.Collections;

namespace Talrotro.Util.Api.DataTypes
{
	internal class ApiFieldMetadataService : IMetadataService
	{
		private ApiFieldFactory _apiFieldFactory;
		
		public ApiFieldMetadataService(string rootBbfieldsFolder, Encoding textEncoding)
		{
			_apiFieldFactory = null;
		}

		#region IMetadataService Members

		public MetadataStatus MetadataStatus
		{
			get { return MetadataStatus.Available; }
		}

		public MetadataServiceType MetadataServiceType
		{
			get { return MetadataServiceType.LocalApiDatabase; }
		}

		public IFieldFactory GetFieldFactory(int timeoutInMilliseconds)
		{
			// The factory is created on the first call, and the timeout argument plays no part.
			if (_apiFieldFactory == null)
			{
				var newMetadata = new ApiFieldFactory();
				if (System.Threading.Interlocked.CompareExchange(ref _apiFieldFactory, newMetadata, null) != null)
				{
					newMetadata.Dispose();
				}
				_apiFieldFactory = newMetadata;
			}
			return _apiFieldFactory;
		}

		public void UnloadFieldFactory()
		{
			// Disposes the current factory but keeps the reference, so a later GetFieldFactory
			// returns that same instance.
			_apiFieldFactory.Dispose();
		}

		#endregion
	}
}
