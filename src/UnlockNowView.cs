/// <summary>
/// Unlock window whose button buys the product for the unlock SKU and closes; back just closes.
/// </summary>
public class UnlockNowView : MahjongViewController, IBackButtonProcessor
{
	public void OnUnlockNowClick()
	{
		InstancesManager.ProductsManager.Buy(
		InstancesManager.ProductsManager.GetProduct(PlayerController.UnlockIAPSKU));
		Close();
	}

    public override void OnBackButton()
    {
        Close();
    }
}
