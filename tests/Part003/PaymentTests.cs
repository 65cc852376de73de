using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.Part003
{
	/// <summary>A payment handler as a game writes one: it records what reaches it and consumes what was paid.</summary>
	internal class RecordingPaymentHandler : CPaymentHandler
	{
		public readonly List<CPaymentManager.EPurchaseResult> Results = new List<CPaymentManager.EPurchaseResult>();
		public readonly List<CPaymentTransaction> Transactions = new List<CPaymentTransaction>();
		public List<CPaymentProduct> ReadyProducts;
		public bool ConsumePaid = true;

		public RecordingPaymentHandler()
		{
			// Each test makes a new handler, which replaces the base class's static instance left
			// by the test before.
			s_Instance = this;
		}

		protected override void PurchaseReady(List<CPaymentProduct> products)
		{
			ReadyProducts = products;
		}

		public override void PurchaseFinished(CPaymentManager.EPurchaseResult result, CPaymentTransaction trans, string msg)
		{
			Results.Add(result);
			Transactions.Add(trans);
			// Only a successful purchase that has a transaction is consumed. Setting ConsumePaid
			// to false leaves a paid purchase in the store.
			if (ConsumePaid && result == CPaymentManager.EPurchaseResult.SUCCESSFUL && trans != null)
			{
				CPaymentManager.Instance.ConsumeProduct(trans.ProductIdentifier);
			}
		}
	}

	[Collection("StandIn")]
	public class PaymentTests
	{
		public PaymentTests()
		{
			string dir = Directory.CreateTempSubdirectory("part003").FullName;
			StandIn.Setup(dir, dir, 1024, 768);
		}

		[Fact]
		public void InitPaymentOnDesktopUsesGooglePlayAndAPurchaseEndsUnpaid()
		{
			RecordingPaymentHandler handler = new RecordingPaymentHandler();
			try
			{
				handler.InitPayment(new[] { "test.unpaid.small", "test.unpaid.big" }, "public-key");

				Assert.IsType<CPaymentAndroidManager>(CPaymentManager.Instance);
				Assert.Equal(CPaymentManager.EState.READY, CPaymentManager.Instance.GetState());
				Assert.Equal(new[] { "test.unpaid.small", "test.unpaid.big" }, handler.ReadyProducts.ConvertAll(p => p.Identifier));

				// PurchaseProduct returns true for the request it starts. The FAILED result, with
				// a null transaction, has already arrived when the call returns, with no frame in
				// between.
				Assert.True(CPaymentManager.Instance.PurchaseProduct(handler.ReadyProducts[1]));

				Assert.Equal(new[] { CPaymentManager.EPurchaseResult.FAILED }, handler.Results);
				Assert.Null(handler.Transactions[0]);
				Assert.False(CPaymentManager.Instance.ActiveRequestPurchase);
			}
			finally
			{
				// EndPayment runs even when an assert fails, so the next test's InitPayment starts
				// from nothing.
				handler.EndPayment();
			}
		}

		[Fact]
		public void PaidGooglePurchaseReachesTheHandlerAsTransactionAndIsConsumed()
		{
			RecordingPaymentHandler handler = new RecordingPaymentHandler();
			try
			{
				handler.InitPayment(new[] { "test.paid.small", "test.paid.big" }, "public-key");

				// The simulated purchase reaches the handler at once; no frame runs before the
				// checks.
				GooglePurchase purchase = GoogleIAB.SimulatePurchaseSucceeded("test.paid.big");

				Assert.Equal(new[] { CPaymentManager.EPurchaseResult.SUCCESSFUL }, handler.Results);
				CPaymentAndroidTransaction transaction = Assert.IsType<CPaymentAndroidTransaction>(handler.Transactions[0]);
				Assert.Equal(purchase.orderId, transaction.Identifier);
				Assert.Equal("test.paid.big", transaction.ProductIdentifier);
				Assert.Same(handler.ReadyProducts[1], transaction.Product);
				Assert.Equal(purchase.purchaseToken, transaction.Token);
				Assert.Equal(GooglePurchase.GooglePurchaseState.Purchased, transaction.State);

				// The store no longer holds the purchase, so a fresh check finds nothing to consume.
				bool? somethingToConsume = null;
				CPaymentManager.Instance.CheckConsumableProducts(found => somethingToConsume = found, true);
				Assert.False(somethingToConsume);
				// The check delivers nothing a second time.
				Assert.Single(handler.Results);
			}
			finally
			{
				handler.EndPayment();
			}
		}

		[Fact]
		public void PaidPurchaseLeftUnconsumedIsDeliveredAgainByTheConsumableCheck()
		{
			RecordingPaymentHandler handler = new RecordingPaymentHandler();
			// Left unconsumed, the paid purchase stays in the store for the consumable check to
			// find.
			handler.ConsumePaid = false;
			try
			{
				handler.InitPayment(new[] { "test.pending.coins" }, "public-key");
				GoogleIAB.SimulatePurchaseSucceeded("test.pending.coins");
				// Switched back so the redelivered purchase is consumed, which is why the last
				// check finds nothing.
				handler.ConsumePaid = true;

				bool? somethingToConsume = null;
				CPaymentManager.Instance.CheckConsumableProducts(found => somethingToConsume = found, true);

				Assert.True(somethingToConsume);
				// Results[0] is the first delivery and Results[1] the redelivery from the check.
				Assert.Equal(2, handler.Results.Count);
				Assert.Equal(CPaymentManager.EPurchaseResult.SUCCESSFUL, handler.Results[1]);
				Assert.Equal("test.pending.coins", handler.Transactions[1].ProductIdentifier);

				CPaymentManager.Instance.CheckConsumableProducts(found => somethingToConsume = found, true);
				Assert.False(somethingToConsume);
			}
			finally
			{
				handler.EndPayment();
			}
		}

		[Fact]
		public void DummyManagerListsProductsAndCompletesAPurchaseAfterTwoSeconds()
		{
			// A static list of product ids that Init reads, so it is set before the manager
			// starts.
			CPaymentDummyManager.ProductIdentifier = new[] { "dummy.coins" };
			CPaymentDummyManager manager = CDralaviaMasterManager.Instance.AddManager<CPaymentDummyManager>("CPaymentManager");
			List<CPaymentManager.EPurchaseResult> results = new List<CPaymentManager.EPurchaseResult>();
			List<CPaymentTransaction> transactions = new List<CPaymentTransaction>();
			bool ready = false;
			manager.AddIsReadyHandler(msg => ready = true);
			manager.AddPurchaseFinishedHandler((result, trans, msg) => { results.Add(result); transactions.Add(trans); });
			try
			{
				manager.Init();
				Assert.Equal(CPaymentManager.EState.LOADING_HISTORY_AND_PRODUCTS, manager.GetState());
				// Products are ready only after 2 s: ready is still false at 1.5 s and true by 2.5
				// s. A purchase takes as long.
				Frames(1.5f);
				Assert.False(ready);
				Frames(1f);
				Assert.True(ready);
				Assert.Equal(CPaymentManager.EState.READY, manager.GetState());
				Assert.Equal("dummy.coins", Assert.Single(manager.GetProducts()).Identifier);

				Assert.True(manager.PurchaseProduct(manager.GetProducts()[0]));
				// Only one purchase may be in flight.
				Assert.False(manager.PurchaseProduct(manager.GetProducts()[0]));
				Frames(1.5f);
				Assert.Empty(results);
				Frames(1f);

				Assert.Equal(new[] { CPaymentManager.EPurchaseResult.SUCCESSFUL }, results);
				CPaymentDummyTransaction transaction = Assert.IsType<CPaymentDummyTransaction>(transactions[0]);
				Assert.Equal("receipt_dummy.coins", transaction.Receipt);
				Assert.False(manager.ActiveRequestPurchase);
			}
			finally
			{
				CDralaviaMasterManager.Instance.RemoveManager("CPaymentManager");
			}
		}

		private static void Frames(float _seconds)
		{
			// The 0.001 margin stops a sum of 0.1 steps that lands just under the target from
			// adding a frame: 1.5 s gives 15 frames, not 16.
			for (float t = 0f; t < _seconds - 0.001f; t += 0.1f)
			{
				StandIn.Frame(0.1f);
			}
		}
	}
}
