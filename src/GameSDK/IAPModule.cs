using System;
using System.Collections.Generic;
using Billing;

namespace GameSDK
{
	public class IAPModule : ISDKModule
	{
		private Action<bool> m_OnStoreReady;

		#region ISDKModule implementation
		public void Init()
		{
		}

		public void Update()
		{
		}

		public void Deinit()
		{
		}
		#endregion

		public void AddProducts(List<string> products)
		{
			foreach (string id in products)
				BillingStore.AddProduct(id);
		}

		/// <summary>
		/// Loads the store's products; onReady(true) is called once the store is ready and again after each purchase answer.
		/// </summary>
		public void LoadInventory(Action<bool> onReady)
		{
			m_OnStoreReady = onReady;
			BillingStore.LoadProducts(() => m_OnStoreReady(true));
		}

		public string GetPrice(string id)
		{
			return BillingStore.GetPrice(id);
		}

		/// <summary>
		/// Buys the product; onPurchased(id) is called only when the store says it is paid.
		/// </summary>
		public void PurchaseProduct(string id, Action<string> onPurchased)
		{
			BillingStore.Purchase(id, paid =>
			{
				if (paid)
					onPurchased(id);
				m_OnStoreReady(true);
			});
		}
	}
}
