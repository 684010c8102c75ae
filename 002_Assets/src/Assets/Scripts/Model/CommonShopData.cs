/// <summary>
/// One shop slot, parsed from server JSON by MarketUI's callbacks.
/// </summary>
public class CommonShopData
{
    public int type = 1;
    public int pos = 1;
    public int rid;
    public int num;
    public int currency = 1001;
    public int price;
    public bool canBuy = true;
    public bool isCut;
}
