/*
 * Read-only field metadata: an id, a mnemonic, descriptions, and real-time and static flags,
 * including TS variants.
 */
namespace Talrotro.OfficeTools.TSFieldsSearchTool.MetaData
{
	interface ITSField
	{
		int ApiReferenceId { get;}
		string Mnemonic { get;}
		string Description { get;}
		string ExtendedDescription { get; }
		bool IsRealTime { get; }
		bool IsStatic { get; }
		bool IsTsRealTime { get; }
		bool IsTsStatic { get; }
	}
}
