/// <summary>
/// Store product details: identifier, title, description, price as a string, currency symbol and
/// code, and a formatted price.
/// </summary>
public class StoreProduct
{
    public string productIdentifier { get; set; }

    public string title { get; set; }

    public string description { get; set; }

    public string price { get; set; }

    public string currencySymbol { get; set; }

    public string currencyCode { get; set; }

    public string formattedPrice { get; set; }
}
