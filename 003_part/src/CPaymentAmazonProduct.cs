/*
 * Product with the store item's small icon URL and type.
 */
using System;

public class CPaymentAmazonProduct : CPaymentProduct
{
    public string SmallIconUrl;
    public string Type;
}
