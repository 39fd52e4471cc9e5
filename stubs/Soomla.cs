// Stand-in for the Soomla store, a billing service that is not rebuilt: the market is never
// reached and answers every purchase unpaid, with an error code. Only a test's own call to
// SoomlaStore.SetMarketAnswersPaid may make it answer paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soomla.Highway
{
	public static class SoomlaHighway
	{
		public static void Initialize() { }
	}
}

namespace Soomla.Levelup
{
	/// <summary>The game names this namespace but calls nothing in it.</summary>
	public static class LevelUp { }
}

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualGood[] GetGoods();
		VirtualCategory[] GetCategories();
	}

	public abstract class VirtualItem
	{
		public string Name, Description, ItemId;
		protected VirtualItem(string name, string description, string itemId) { Name = name; Description = description; ItemId = itemId; }
	}

	public class PurchaseWithMarket
	{
		public string ProductId;
		public double Price;
		public PurchaseWithMarket(string productId, double price) { ProductId = productId; Price = price; }
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseWithMarket PurchaseType;
		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseWithMarket purchaseType)
			: base(name, description, itemId) { PurchaseType = purchaseType; }
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;
		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseWithMarket purchaseType)
			: base(name, description, itemId, purchaseType) { CurrencyAmount = currencyAmount; CurrencyItemId = currencyItemId; }
	}

	public class VirtualGood : PurchasableVirtualItem
	{
		public VirtualGood(string name, string description, string itemId, PurchaseWithMarket purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class VirtualCategory { }

	public static class StoreInfo
	{
		public static List<VirtualCurrencyPack> CurrencyPacks = new List<VirtualCurrencyPack>();
		internal static List<PurchasableVirtualItem> Purchasable = new List<PurchasableVirtualItem>();
	}

	public static class StoreEvents
	{
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
		public static Action<int> OnUnexpectedStoreError = delegate { };
	}

	public static class SoomlaStore
	{
		/// <summary>The market's answer where billing cannot be reached: billing unavailable.</summary>
		public const int BillingUnavailable = 3;
		static bool marketAnswersPaid;
		public static bool IabServiceStarted { get; private set; }

		public static void Initialize(IStoreAssets assets)
		{
			StoreInfo.CurrencyPacks = assets.GetCurrencyPacks().ToList();
			StoreInfo.Purchasable = assets.GetCurrencyPacks().Cast<PurchasableVirtualItem>().Concat(assets.GetGoods()).ToList();
		}

		public static void StartIabServiceInBg() => IabServiceStarted = true;
		public static void StopIabServiceInBg() => IabServiceStarted = false;

		/// <summary>For tests only: nothing in the program calls it.</summary>
		public static void SetMarketAnswersPaid(bool paid) => marketAnswersPaid = paid;

		internal static void Buy(PurchasableVirtualItem item)
		{
			if (marketAnswersPaid) StoreEvents.OnMarketPurchase(item, "", new Dictionary<string, string>());
			else StoreEvents.OnUnexpectedStoreError(BillingUnavailable);
		}
	}

	public static class StoreInventory
	{
		/// <summary>Throws for an item the assets don't hold; otherwise asks the market.</summary>
		public static void BuyItem(string itemId)
		{
			var item = StoreInfo.Purchasable.FirstOrDefault(i => i.ItemId == itemId)
				?? throw new ArgumentException("no purchasable item " + itemId, nameof(itemId));
			SoomlaStore.Buy(item);
		}
	}
}
