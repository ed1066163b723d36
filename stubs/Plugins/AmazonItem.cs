// Stand-in for the Amazon IAP plugin's AmazonItem (a store item; none is ever listed).
public class AmazonItem
{
}
