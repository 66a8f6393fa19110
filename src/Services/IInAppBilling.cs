/*
 * The store-billing service. App.OnStart subscribes to OnConnected before it awaits Connect, and
 * its handler then calls LoadProductList; BuyProduct reports failure through the exceptions named
 * on it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MusicalBells.Services
{
    public interface IInAppBilling
    {
        event EventHandler OnConnected;
        bool IsConnected { get; }
        Task Connect();
        void Disconnect();
        List<IProduct> Products { get; }
        bool ProductListLoaded { get; }
        Task LoadProductList();
        /// <exception cref="InAppBillingAlreadyOwnedException">The product was bought before.</exception>
        /// <exception cref="InAppBillingException">The purchase failed.</exception>
        Task BuyProduct(IProduct p);
    }
}
