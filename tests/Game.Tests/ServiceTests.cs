/*
 * Each test restarts only the statics it names, builds one service wrapper, hooks counting
 * handlers, then drives the wrapper and checks the counts. Every callback fires before its call
 * returns, so results are asserted straight after each call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's store, sign-in and social code over the vendor plug-ins' stand-ins, which answer unpaid and
// never signed in.
public class ServiceTests
{
	[Fact]
	public void StoreReportsTheProductsAskedForAndAnUnpaidPurchaseFailing()
	{
		GameTest.Restart(typeof(TheGame), typeof(GoogleIAB), typeof(GoogleIABManager));
		var store = new StoreFactory().create();
		List<StoreProduct> received = null;
		int failed = 0, canceled = 0;
		// Handlers are set before requestProducts because received is read on the very next lines.
		store.onProductListReceived = products => received = products.ToList();
		store.onPurchaseFailed = () => failed++;
		store.onPurchaseCancel = () => canceled++;

		store.requestProducts(new[] { "12.Souls_Small", "12.Region_Desert" });
		// Identifiers come back lowercased ("12.Souls_Small" becomes "12.souls_small"), yet
		// productById still finds the mixed-case ident.
		Assert.Equal(new[] { "12.souls_small", "12.region_desert" }, received.Select(p => p.productIdentifier));
		Assert.Equal(received[0].price, store.productById("12.Souls_Small").formattedPrice);
		Assert.NotEmpty(received[0].price);

		// An unpaid purchase counts as a failure, not a cancel, and leaves no purchased product.
		store.purchase("12.Souls_Small");
		Assert.Equal(1, failed);
		Assert.Equal(0, canceled);
		Assert.Empty(store.getPurchasedProducts());
	}

	[Fact]
	public void PlayGamesReportsEachFailedSignInOnceAndStaysUnavailable()
	{
		GameTest.Restart(typeof(GPGManager));
		var playGames = new PlayGames();
		int failed = 0, authenticated = 0;
		playGames.onAuthenticateFailed = () => failed++;
		playGames.onAuthenticate = () => authenticated++;

		// Init already attempts sign-in, so its failure counts once; Authenticate adds a second.
		playGames.Init();
		Assert.Equal(1, failed);
		playGames.Authenticate();
		Assert.Equal(2, failed);
		Assert.Equal(0, authenticated);
		Assert.False(playGames.IsAvaliable);
	}

	[Fact]
	public void FacebookLoginAttemptFailsAndLeavesThePlayerLoggedOut()
	{
		GameTest.Restart(typeof(TheGame), typeof(StatisticsController), typeof(ProfilesManager), typeof(VALRORIOSocial), typeof(FacebookManager));
		int errors = 0, logins = 0;
		VALRORIOSocial.onLoginError = () => errors++;
		VALRORIOSocial.onLogin = () => logins++;
		VALRORIOSocial.init();

		VALRORIOSocial.login();

		Assert.Equal(1, errors);
		Assert.Equal(0, logins);
		Assert.False(VALRORIOSocial.isLogin());

		// An attempt that never heard back (the game closed during it) is still pending: a failed login now leaves the
		// player logged out too.
		StatisticsController.instance.sharedData.isFBTryLogin = true;
		// With isFBTryLogin set, the login attempt is pending, and a second failed login still
		// ends logged out.
		VALRORIOSocial.login();
		Assert.Equal(2, errors);
		Assert.False(VALRORIOSocial.isLogin());
	}
}
