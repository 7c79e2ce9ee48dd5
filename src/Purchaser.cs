/*
 * Registers the money-priced shop entries with Unity IAP at Start and keeps the store controller
 * once it answers. BuyProductID starts a purchase or shows a failure notification, and
 * ProcessPurchase grants what the matching entry names.
 */
using UnityEngine;
using UnityEngine.Purchasing;

// The store's money purchases: the products are MenuScript.ShopList's entries with no coin and no gem price.
public class Purchaser : MonoBehaviour, IStoreListener
{
    public static Purchaser instance;
    private IStoreController storeController;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string entry in MenuScript.instance.ShopList)
        {
            // Fields by index: 1 is the amount, 2 the coin price, 3 the gem price and 4 the
            // store's product id; every entry needs all five, with numbers at 2 and 3.
            string[] type = entry.Split('_');
            if (int.Parse(type[2]) == 0 && int.Parse(type[3]) == 0)
            {
                builder.AddProduct(type[4], ProductType.Consumable);
            }
        }
        // Initialisation answers later through OnInitialized or OnInitializeFailed, and until then
        // getProduct gives null.
        UnityPurchasing.Initialize(this, builder);
    }

    // Null while the store is not initialised.
    public static Product getProduct(string productId)
    {
        if (instance == null || instance.storeController == null)
        {
            return null;
        }
        return instance.storeController.products.WithID(productId);
    }

    public void BuyProductID(string productId)
    {
        Product product = getProduct(productId);
        if (product != null && product.availableToPurchase)
        {
            storeController.InitiatePurchase(product);
        }
        else
        {
            // Also reached with a null product, when the store is not ready or the id is unknown.
            OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Store not initialised: " + error);
    }

    // Grants what the entry of the product names, as MenuScript's buyClicked does for coin and gem prices.
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        foreach (string entry in MenuScript.instance.ShopList)
        {
            string[] type = entry.Split('_');
            // Every entry with this id is granted, not just the first.
            if (type.Length > 4 && type[4] == args.purchasedProduct.definition.id)
            {
                int Amount = int.Parse(type[1]);
                if (entry.IndexOf("Coin") > -1)
                {
                    // Added directly rather than through addCoin or addGem, so a_maxCoin and
                    // a_maxGem do not count bought currency.
                    GameFunction.instance.Coin += Amount;
                }
                if (entry.IndexOf("Gem") > -1)
                {
                    GameFunction.instance.Gem += Amount;
                }
                if (entry.IndexOf("Pill") > -1)
                {
                    GameFunction.instance.Pill += Amount;
                }
            }
        }
        // Complete is returned even when no entry matched, so the store treats the purchase as
        // delivered.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        GameFunction.instance.Notification(GameFunction.instance.FlyingNoti, new Vector3(0f, 0f, 0f), "Purchase failed: " + failureReason);
    }
}
