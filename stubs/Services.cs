// Stand-ins for the services the game talks to; none is rebuilt:
// - UnityEngine.Social and GooglePlayGames (sign-in, scores, achievements, quests, events): nobody is
//   signed in; only a test's own call signs someone in or hands over a quest or a milestone.
// - admob (banner and interstitial ads) and UnityEngine.Advertisements (video ads): no ad is ready.
// - UnityEngine.Purchasing (in-app billing): the store is unavailable and a purchase fails; only a
//   test's own call makes it answer paid.
// - NativeShare (the phone's share sheet): takes what is shared and logs it.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi.Quests;
using UnityEngine;

namespace UnityEngine
{
    public class LocalUser
    {
        public bool authenticated { get; internal set; }
        /// <summary>
        /// Here it only reports the current flag without trying to sign in, unlike Unity's
        /// Social.localUser.Authenticate, which asks the active platform to sign the user in.
        /// </summary>
        public void Authenticate(Action<bool> callback) { callback(authenticated); }
        /// <summary>For a test's own use only.</summary>
        public void SignInForTest() { authenticated = true; }
    }

    public static class Social
    {
        public static LocalUser localUser { get; } = new LocalUser();
        public static void ReportScore(long score, string board, Action<bool> callback) { callback(localUser.authenticated); }
        public static void ReportProgress(string id, double progress, Action<bool> callback) { callback(localUser.authenticated); }
        public static void ShowAchievementsUI() { Debug.Log("[Social] achievements window" + (localUser.authenticated ? "" : ": not signed in")); }
        public static void ShowLeaderboardUI() { Debug.Log("[Social] leaderboard window" + (localUser.authenticated ? "" : ": not signed in")); }
    }
}

namespace GooglePlayGames.BasicApi.Quests
{
    public interface IQuest { }
    public interface IQuestMilestone { byte[] CompletionRewardData { get; } }
    public enum QuestUiResult { UserRequestsQuestAcceptance, UserRequestsMilestoneClaiming, UserCanceled }
    public enum QuestAcceptStatus { Success, NotAuthorized }
    public enum QuestClaimMilestoneStatus { Success, NotAuthorized }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        /// <summary>
        /// Does nothing here, whereas the real call makes Play Games the platform behind
        /// UnityEngine.Social.
        /// </summary>
        public static void Activate() { }
        public QuestsClient Quests { get; } = new QuestsClient();
        public EventsClient Events { get; } = new EventsClient();
    }

    public class EventsClient
    {
        public void IncrementEvent(string eventId, uint steps) { }
    }

    public class QuestsClient
    {
        internal Tuple<QuestUiResult, IQuest, IQuestMilestone> handedOver;

        /// <summary>For a test's own use only: what the player picks in the next quests window.</summary>
        public void HandOverForTest(QuestUiResult result, IQuest quest, IQuestMilestone milestone)
        {
            handedOver = Tuple.Create(result, quest, milestone);
        }

        public void ShowAllQuestsUI(Action<QuestUiResult, IQuest, IQuestMilestone> callback)
        {
            if (!Social.localUser.authenticated) return;
            Tuple<QuestUiResult, IQuest, IQuestMilestone> pick = handedOver ?? Tuple.Create(QuestUiResult.UserCanceled, (IQuest)null, (IQuestMilestone)null);
            handedOver = null;
            callback(pick.Item1, pick.Item2, pick.Item3);
        }

        public void Accept(IQuest quest, Action<QuestAcceptStatus, IQuest> callback)
        {
            callback(Social.localUser.authenticated ? QuestAcceptStatus.Success : QuestAcceptStatus.NotAuthorized, quest);
        }

        public void ClaimMilestone(IQuestMilestone milestone, Action<QuestClaimMilestoneStatus, IQuest, IQuestMilestone> callback)
        {
            callback(Social.localUser.authenticated ? QuestClaimMilestoneStatus.Success : QuestClaimMilestoneStatus.NotAuthorized, null, milestone);
        }
    }
}

namespace admob
{
    public class Admob
    {
        static readonly Admob instance = new Admob();
        public static Admob Instance() { return instance; }
        public void initAdmob(string bannerId, string interstitialId) { }
        public void showBannerRelative(AdSize size, int position, int marginY, string instanceName) { }
        public void removeBanner(string instanceName) { }
        public void loadRewardedVideo(string id) { }
        public void loadInterstitial() { }
        public bool isInterstitialReady() { return false; }
        public void showInterstitial() { }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(), SmartBanner = new AdSize();
    }

    public static class AdPosition { public const int BOTTOM_LEFT = 6; }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
    public class ShowOptions { public Action<ShowResult> resultCallback { get; set; } }

    public static class Advertisement
    {
        public static void Initialize(string gameId) { }
        public static bool IsReady() { return false; }
        /// <summary>
        /// Always answers Failed at once without showing anything, whereas Unity Ads plays an ad
        /// and answers when it ends.
        /// </summary>
        public static void Show(ShowOptions options) { options.resultCallback?.Invoke(ShowResult.Failed); }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PurchasingUnavailable }
    public enum PurchaseProcessingResult { Complete }
    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public class ProductDefinition { public string id { get; internal set; } }
    public class ProductMetadata { public string localizedPriceString { get; internal set; } }

    public class Product
    {
        public ProductDefinition definition { get; } = new ProductDefinition();
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Every product shares the one global paid flag here, while in Unity IAP the store sets
        /// availability per product.
        /// </summary>
        public bool availableToPurchase { get { return UnityPurchasing.paid; } }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs { public Product purchasedProduct { get; internal set; } }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { ids.Add(id); return this; }
    }

    public static class UnityPurchasing
    {
        internal static bool paid;
        static string price;

        /// <summary>For a test's own use only: the store answers, at this price, and purchases go through.</summary>
        public static void AnswerPaidForTest(string localizedPrice) { paid = true; price = localizedPrice; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Fails synchronously unless AnswerPaidForTest ran, whereas Unity IAP answers
            // asynchronously after querying the store.
            if (!paid) { listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable); return; }
            StoreController store = new StoreController { listener = listener };
            foreach (string id in builder.ids)
            {
                Product p = new Product();
                p.definition.id = id;
                p.metadata.localizedPriceString = price;
                store.products.all.Add(p);
            }
            listener.OnInitialized(store, null);
        }

        class StoreController : IStoreController
        {
            internal IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            public void InitiatePurchase(Product product)
            {
                // Answers synchronously inside the call, while Unity IAP completes a purchase
                // later through the store's own flow.
                if (paid) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
            }
        }
    }
}

public class NativeShare
{
    string subject = "", text = "";
    public NativeShare SetSubject(string value) { subject = value; return this; }
    public NativeShare SetText(string value) { text = value; return this; }
    /// <summary>
    /// Only logs, whereas the real plugin opens the device's share sheet.
    /// </summary>
    public void Share() { Debug.Log("[Share] " + subject + " | " + text); }
}
