// Stand-in for the Amazon IAP plugin's AmazonReceipt (a purchase receipt; none is ever made).
public class AmazonReceipt
{
}
