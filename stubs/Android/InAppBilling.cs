// Stand-in for the store's billing library (Xamarin.InAppBilling). There is no store here: a
// purchase opens a pretend purchase screen that answers through the activity's OnActivityResult,
// and it answers unpaid (the user cancelled) unless a test sets StoreAnswer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using StandIn;

namespace Xamarin.InAppBilling
{
	public enum InAppBillingErrorType { UnknownError }

	public enum StoreAnswer { UserCanceled, Approved, AlreadyOwned }

	public class Product
	{
		public string ProductId { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string Price { get; set; }
		public string Price_Currency_Code { get; set; }
	}

	public class Purchase
	{
		public string ProductId { get; set; }
	}

	public class InAppBillingService
	{
		/// <summary>
		/// Always answers 0, billing supported, whatever the arguments; the real service asks
		/// Google Play.
		/// </summary>
		public int IsBillingSupported(int apiVersion, string packageName, string type) => 0;
	}

	public class InAppBillingServiceConnection
	{
		readonly Activity activity;

		/// <summary>
		/// The public key is kept nowhere and OnPurchaseFailedValidation is never raised here; the
		/// real library checks each purchase's signature with that key.
		/// </summary>
		public InAppBillingServiceConnection(Activity activity, string publicKey)
		{
			this.activity = activity;
		}

		public event Action OnConnected;
		public event Action OnDisconnected;
		public event Action<InAppBillingErrorType, string> OnInAppBillingError;

		public bool Connected { get; private set; }
		public InAppBillingService Service { get; } = new InAppBillingService();
		public InAppBillingHandler BillingHandler { get; private set; }

		public void Connect()
		{
			BillingHandler = new InAppBillingHandler(activity);
			Connected = true;
			OnConnected?.Invoke();
		}

		public void Disconnect()
		{
			Connected = false;
			OnDisconnected?.Invoke();
		}
	}

	public class InAppBillingHandler
	{
		const int PurchaseRequestCode = 1001;
		const int ResponseOk = 0;
		const int ResponseItemAlreadyOwned = 7;

		// Only a test's own call sets another answer.
		public static StoreAnswer StoreAnswer { get; set; } = StoreAnswer.UserCanceled;

		readonly Activity activity;
		readonly List<Purchase> purchases = new List<Purchase>();
		Product asked;

		internal InAppBillingHandler(Activity activity)
		{
			this.activity = activity;
		}

		public event Action<int, string> BuyProductError;
		public event Action<int, Purchase, string, string> OnProductPurchased;
		public event Action<int, string> OnProductPurchasedError;
		public event Action<Purchase, string, string> OnPurchaseFailedValidation;
		public event Action OnUserCanceled;

		/// <summary>
		/// Builds each product from its id alone, priced 0.99 USD, without asking the store as the
		/// real query does.
		/// </summary>
		public Task<IList<Product>> QueryInventoryAsync(List<string> skuList, string itemType) =>
			Task.FromResult<IList<Product>>(skuList.Select(id => new Product { ProductId = id, Title = id, Description = id, Price = "0.99", Price_Currency_Code = "USD" }).ToList());

		public IList<Purchase> GetPurchases(string itemType) => purchases.ToList();

		// Opens the purchase screen; its answer comes back to the activity later.
		public void BuyProduct(Product product)
		{
			asked = product;
			var answer = StoreAnswer;
			Phone.Print($"store: purchase of {product.ProductId} asked, answer {answer}");
			var data = new Intent().PutExtra("RESPONSE_CODE", answer == StoreAnswer.AlreadyOwned ? ResponseItemAlreadyOwned : ResponseOk);
			var result = answer == StoreAnswer.UserCanceled ? Result.Canceled : Result.Ok;
			Phone.Current.Post(() => activity.SendActivityResult(PurchaseRequestCode, result, data));
		}

		public void HandleActivityResult(int requestCode, Result resultCode, Intent data)
		{
			if (requestCode != PurchaseRequestCode || asked == null)
				return;
			var response = data.GetIntExtra("RESPONSE_CODE", ResponseOk);
			if (resultCode == Result.Canceled)
			{
				OnUserCanceled?.Invoke();
			}
			else if (response != ResponseOk)
			{
				OnProductPurchasedError?.Invoke(response, asked.ProductId);
			}
			else
			{
				var purchase = new Purchase { ProductId = asked.ProductId };
				purchases.Add(purchase);
				OnProductPurchased?.Invoke(response, purchase, "", "");
			}
			asked = null;
		}
	}
}
