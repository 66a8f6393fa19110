using System;
using System.Collections.Generic;
using Xamarin.InAppBilling;
using MusicalBells.Services;
using Android.App;
using Xamarin.Forms;

using System.Threading.Tasks;
using MusicalBells.ViewModels;

namespace MusicalBells.Droid.Services
{
    public class Product : IProduct
    {
        public Xamarin.InAppBilling.Product GoogleProduct { get; set; }

        public string Name => GoogleProduct.Title;
        public string Id => GoogleProduct.ProductId;
        public string Description => GoogleProduct.Description;
        public string Price => GoogleProduct.Price;
        public string Currency => GoogleProduct.Price_Currency_Code;
    }

    class InAppBilling : MusicalBells.Services.IInAppBilling
    {
        const string ItemTypeInapp = "inapp";
        const int BillingResponseOk = 0;
        const int BillingResponseItemAlreadyOwned = 7;

        List<string> InventoryItems = new List<string>
        {
            "nurseryrhymes",
            "winterholiday",
            "adfree"
        };
        
        public bool NurseryRhymes { get; private set; }
        public bool WinterHoliday { get; private set; }
        public bool AdFree { get; private set; }

        #region Connection variables

        InAppBillingServiceConnection Connection;

        bool ConnectionStatus;
        InAppBillingErrorType ConnectError;
        string ConnectErrorMessage;

        #endregion

        #region Buy variables
        private object BuyLock = new object();

        private int BuyResponseCode;
        private string BuyResponseSku;
        private bool BuyResponseStatus;
        private Xamarin.InAppBilling.Purchase Purchase;
        #endregion

        public InAppBilling()
        {
            Connection = new InAppBillingServiceConnection(Forms.Context as Activity, App.GooglePlayStoreLicenseKey);
            Connection.OnConnected += OnIAPConnected;
            Connection.OnDisconnected += OnIAPDisconnected;
            Connection.OnInAppBillingError += OnIAPError;
        }

        protected void OnIAPConnected()
        {
            ConnectionStatus = true;

            Connection.BillingHandler.BuyProductError += BuyProductError;
            Connection.BillingHandler.OnProductPurchased += ProductPurchasedSuccess;
            Connection.BillingHandler.OnProductPurchasedError += ProductPurchasedError;
            Connection.BillingHandler.OnPurchaseFailedValidation += PurchaseFailedValidation;
            Connection.BillingHandler.OnUserCanceled += UserCanceled;

            OnConnected?.Invoke(this, EventArgs.Empty);
        }

        protected void OnIAPDisconnected()
        {
            ConnectionStatus = false;
        }

        protected void OnIAPError(InAppBillingErrorType error, string message)
        {
            ConnectionStatus = false;
            ConnectError = error;
            ConnectErrorMessage = message;
        }

        public event EventHandler OnConnected;

        public bool IsSupported
        {
            get
            {
                return IsConnected &&
                    Connection.Service.IsBillingSupported(3, Forms.Context.PackageName, ItemTypeInapp) == BillingResponseOk;
            }
        }

        public bool IsConnected => Connection != null && Connection.Connected;

        public Task Connect() => Task.Factory.StartNew(() =>
        {
            try
            {
                Connection.Connect();
            }
            catch (Java.Lang.RuntimeException e)
            {
                // Billing isn't supported on this device
                throw new InAppBillingException("Billing not supported", e);
            }
        });

        public void Disconnect()
        {
            Connection.Disconnect();
        }

        public List<IProduct> Products { get; private set; }
        public bool ProductListLoaded => (Products != null);

        public async Task LoadProductList()
        {
            Products = await GetProductList();
        }

        public async Task<List<IProduct>> GetProductList()
        {
            if (!IsConnected)
                throw new InAppBillingException("Not connected");

            var productList = await Connection.BillingHandler.QueryInventoryAsync(InventoryItems, ItemTypeInapp);

            var products = new List<IProduct>();
            if (productList != null)
            {
                foreach (var nativeProduct in productList)
                    products.Add(new Product { GoogleProduct = nativeProduct });
            }
            else
                throw new InAppBillingException("No products found");

            return products;
        }

        public Task BuyProduct(IProduct p)
        {
            if (!IsConnected)
                throw new InAppBillingException("Not connected");

            return Task.Factory.StartNew(() =>
            {
                try
                {
                    var product = p as Product;
                    lock (BuyLock)
                    {
                        if (product == null)
                            throw new InAppBillingException("product is null");
                        if (product.GoogleProduct == null)
                            throw new InAppBillingException("Google product is null");
                        if (Connection == null)
                            throw new InAppBillingException("Connection is null");
                        if (Connection.BillingHandler == null)
                            throw new InAppBillingException("Billing handler is null");

                        ThreadHelper.RunOnUiThread(() => {
                            Connection.BillingHandler.BuyProduct(product.GoogleProduct);
                        });

                        System.Threading.Monitor.Wait(BuyLock);
                        if (!BuyResponseStatus)
                        {
                            // User already purchased the item
                            if (BuyResponseCode == BillingResponseItemAlreadyOwned)
                            {
                                throw new InAppBillingAlreadyOwnedException();
                            }
                            else
                            {
                                throw new InAppBillingException($"Response code {BuyResponseCode}");
                            }
                        }
                    }
                }
                catch (Exception e) when (!(e is InAppBillingException))
                {
                    throw new InAppBillingException(e.Message, e);
                }
            });
        }

        public void BuyProductActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
        {
            if (IsConnected)
            {
                Connection.BillingHandler.HandleActivityResult(requestCode, resultCode, data);
            }
        }

        void BuyProductError(int responseCode, string sku)
        {
            lock (BuyLock)
            {
                BuyResponseStatus = false;
                BuyResponseCode = responseCode;
                BuyResponseSku = sku;
                System.Threading.Monitor.Pulse(BuyLock);
            }
        }

        void UserCanceled()
        {
            lock (BuyLock)
            {
                BuyResponseStatus = false;
                System.Threading.Monitor.Pulse(BuyLock);
            }
        }

        void PurchaseFailedValidation(Xamarin.InAppBilling.Purchase purchase, string purchaseData, string purchaseSignature)
        {
            lock (BuyLock)
            {
                BuyResponseStatus = false;
                System.Threading.Monitor.Pulse(BuyLock);
            }
        }

        void PurchaseConsumedError(int responseCode, string token)
        {
            lock (BuyLock)
            {
                BuyResponseStatus = false;
                System.Threading.Monitor.Pulse(BuyLock);
            }
        }

        void PurchaseConsumedSuccess(string token)
        {
            lock (BuyLock)
            {
                BuyResponseStatus = true;
                System.Threading.Monitor.Pulse(BuyLock);
            }
        }

        void ProductPurchasedError(int responseCode, string sku)
        {
            lock (BuyLock)
            {
                BuyResponseStatus = false;
                BuyResponseCode = responseCode;
                BuyResponseSku = sku;
                System.Threading.Monitor.Pulse(BuyLock);
            }
        }

        void ProductPurchasedSuccess(int response, Xamarin.InAppBilling.Purchase purchase, string purchaseData, string purchaseSignature)
        {
            lock (BuyLock)
            {
                Purchase = purchase;
                BuyResponseStatus = true;
                System.Threading.Monitor.Pulse(BuyLock);
            }
        }

        /// <exception cref="InAppBillingException">Thrown when there is an error</exception>
        public void CheckForPurchases()
        {
            if (!IsConnected)
                throw new InAppBillingException("Not connected");

            var response = Connection.BillingHandler.GetPurchases(ItemTypeInapp);
            if (response != null)
            {
                foreach (var purchase in response)
                {
#if DEBUG
                    if (purchase.ProductId.CompareTo("nurseryrhymes") == 0 || purchase.ProductId.CompareTo("android.test.purchased") == 0)
#else
                    if (purchase.ProductId.CompareTo("nurseryrhymes") == 0)
#endif
                        this.NurseryRhymes = true;
                    else if (purchase.ProductId.CompareTo("winterholiday") == 0)
                        this.WinterHoliday = true;
                    else if (purchase.ProductId.CompareTo("adfree") == 0)
                        this.AdFree = true;
                }
            }
        }
    }
}
