using System;

/// <summary>
/// Registers a node contact holding an ENewsConfirmAction value under this factory name.
/// </summary>
[ContactFactoryAttribute("News Confirm Action Contact")]
public class CNewsConfirmActionContact : CGenericNodeContactValue<ENewsConfirmAction> {}
