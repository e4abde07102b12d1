// Stand-in for the ExpressData COM type library's field types, which these machines lack.
namespace ExpressData
{
    public enum TFieldFieldType
    {
        eFFT_Default,
        eFFT_Price,
        eFFT_Percentage,
        eFFT_PercentageWithSign,
        eFFT_Ratio,
        eFFT_Rounded
    }
}
