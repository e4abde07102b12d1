using Talrotro.Util;
using Talrotro.Util.Api.DataTypes;

namespace Talrotro.OfficeTools.DataModel
{
	/// <summary>
	/// The ordered list of fields a user has chosen.
	/// </summary>
	public interface ISelectedFieldsModel : IReorderModel
	{
		IField[] Fields { get; }
		void Add(IField field);
		void Remove(IField[] fields);
	}
}
