using UnityEngine;

using Dralavia.VSL;

/// <summary>
/// Category Contact.
/// 
/// Internal type to allow CategoryId transmission on a VSL bus.
/// </summary>
[ContactFactory("Premium Packages Bar Button Category Contact")]
public class CPremiumPackagesBarButtonCategoryContact : CGenericNodeContactValue<EPremiumPackagesBarButtonCategory>
{
}
