/*
 * Connects the donate button to the Soomla store. Awake publishes this component as GV.IAB. Init
 * must run before any purchase: it subscribes the purchase and error handlers and starts the store
 * with the dataIAP catalog, and GV.IABinit makes repeated calls do nothing. onDoDonate buys the
 * first currency pack, and both a purchase and a store error end in the thanks menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Soomla.Store;
using Soomla.Highway;
using Soomla.Levelup;
using Soomla;

public class BillingController : MonoBehaviour {

//get massive data of event
	public void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
	{
		// Closes the donate menu if it is open, so the thanks menu replaces it.
		if(GV.GM.UI1.uiDonateMenu) GV.GM.UI1.onUnDonateMenu();
		GV.GM.UI1.onThxMenu();
	}
//show status code when Error or Cancel
	public void onUnexpectedStoreError(int errorCode)
	{
		if(GV.GM.UI1.uiDonateMenu) GV.GM.UI1.onUnDonateMenu();
		GV.GM.UI1.onThxMenu();
		// Reuses the thanks menu for errors by overwriting its two text lines, the second with the
		// error code.
		GV.GM.UI1.ThxMenuText1.text="Sorry, error!";
		GV.GM.UI1.ThxMenuText2.text="error with code: "+errorCode;
	}

	void Awake () {
		GV.IAB=this;
	}

	public void Init () {
		if(GV.IABinit) return;
		StoreEvents.OnMarketPurchase += onMarketPurchase;
		StoreEvents.OnUnexpectedStoreError += onUnexpectedStoreError;

		SoomlaHighway.Initialize();
		SoomlaStore.Initialize(new dataIAP());
		SoomlaStore.StartIabServiceInBg();
		GV.IABinit=true;
	}

//button Do donate
	public void onDoDonate () {
		try {
			// Buys the first registered currency pack by item id; any exception, such as from an
			// empty pack list, is swallowed, so the press does nothing.
			StoreInventory.BuyItem((StoreInfo.CurrencyPacks[0] as VirtualItem).ItemId);
		}
		catch(Exception) { }
	}
}

//metadata container
public class dataIAP : IStoreAssets {
	
		public const string ITEM_ID 			= "DOLLAR";
		public const string PACK_1              = "danate_1d";

		public static VirtualCurrency ITEM_OBJECT= new VirtualCurrency(
			"Donate",                               								// Name
			"Donate for v2",                        							// Description
			"DOLLAR");                              							// Item ID

		///
		/// Currency packs.
		///
		public static VirtualCurrencyPack PACK_1_OBJECT = new VirtualCurrencyPack(
			"PACK_1",                       // Name
			"",                 // Description
			"danate_1d",                              // Item ID
			1,                              // Currency amount
			ITEM_ID,                        // The currency associated with this pack
			new PurchaseWithMarket(PACK_1, 1.0)
		);
        public int GetVersion() {
            return 1;
        }

		public VirtualCurrency[] GetCurrencies() {
			return new VirtualCurrency[]{ITEM_OBJECT};
		}

		public VirtualCurrencyPack[] GetCurrencyPacks() {
			return new VirtualCurrencyPack[]{PACK_1_OBJECT};
		}

		public VirtualGood[] GetGoods() {
			return new VirtualGood[]{};
		}

		public VirtualCategory[] GetCategories() {
			return new VirtualCategory[]{};
		}
	}
