/// <summary>
/// Carries the package that the premium package menu shows and sells.
/// </summary>
public class CPremiumPackageMenuParams : CLogicParams
{
    public CPremiumPackageData packageData;

    public CPremiumPackageMenuParams(CPremiumPackageData _data)
    {
        packageData = _data;
    }
}
