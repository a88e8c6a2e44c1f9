// Stand-in for the online service's premium plans and billing: the pricing table (plans with their
// prices in cents, intervals and discounts, as the core's PricingPlanModel and DiscountModel read
// them, and the library's tab counts), the trial, the checkout, the subscription's cancel or renew,
// cancel-past-due, the customer portal and the payment method. Billing answers as for an unpaid
// user: a checkout gives the address of a page of this server and never upgrades, and no trial or
// plan starts by itself. Only a test's own call sets a plan or a trial (POST test/plan here, or
// Accounts.SetPlan), a role (POST test/role) or a course token (POST test/course-token). The
// account routes themselves (email, username, password, code, deletion) are in AuthRoutes.cs.

using System.Collections.Concurrent;
using Microsoft.AspNetCore.Mvc;
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Core.Localization;
using Renroza.WebServer.Services;

namespace Renroza.ApiServer;

/// <summary>
/// The price list and its promotion, and the checkout and portal pages handed out (nothing is paid
/// through them).
/// </summary>
public class Billing(Accounts accounts)
{
    public int MonthlyAmount { get; set; } = 499;
    public int AnnualAmount { get; set; } = 3999;
    public int LifetimeAmount { get; set; } = 9900;

    /// <summary>
    /// The promotion running since the server started: 20% off the annual plan and lifetime access
    /// for 30 days.
    /// </summary>
    public Dictionary<PremiumPlan, DiscountModel> Discounts { get; } = new()
    {
        [PremiumPlan.AnnualSubscription] = new DiscountModel(0, 20),
        [PremiumPlan.LifetimeAccess] = new DiscountModel(0, 20),
    };

    public DateTime? DiscountExpirationUtc { get; set; } = DateTime.UtcNow.AddDays(30);

    /// <summary>
    /// Checkout and portal pages handed out: page id -> (user id, plan or null for the portal).
    /// </summary>
    private readonly ConcurrentDictionary<string, (string UserId, PremiumPlan? Plan)> _pages = new();

    public PricingTableModel GetPricingTable(PremiumPlan currentPlan, int totalTabsCount, int freeTabsCount)
    {
        bool hasDiscount = Discounts.Values.Any(d => d.HasDiscount) &&
                           (DiscountExpirationUtc is null || DiscountExpirationUtc > DateTime.UtcNow);

        var table = new PricingTableModel
        {
            MonthlySubscription = NewPlan(PremiumPlan.MonthlySubscription, Pricing.PremiumPlan_MonthlySubscription,
                Pricing.PremiumPlan_MonthlySubscription_Description, MonthlyAmount, hasDiscount),
            AnnualSubscription = NewPlan(PremiumPlan.AnnualSubscription, Pricing.PremiumPlan_AnnualSubscription,
                PricingHelpers.GetAnnualSubDescription(AnnualAmount, MonthlyAmount), AnnualAmount, hasDiscount),
            LifetimeAccess = NewPlan(PremiumPlan.LifetimeAccess, Pricing.PremiumPlan_LifetimeAccess,
                Pricing.PremiumPlan_LifetimeAccess_Description, LifetimeAmount, hasDiscount),
            HasDiscount = hasDiscount,
            DiscountExpirationDate = hasDiscount ? DiscountExpirationUtc : null,
            PromotionText = hasDiscount && DiscountExpirationUtc is not null
                ? string.Format(Pricing.PromotionText_Default, CultureManager_Core.GetCultureFormattedDate(DiscountExpirationUtc.Value, false))
                : null,
            Library_TotalTabsCount = totalTabsCount,
            Library_FreeTabsCount = freeTabsCount,
        };
        table.SetCurrentPlan(currentPlan);
        return table;
    }

    private PricingPlanModel NewPlan(PremiumPlan plan, string name, string description, int amount, bool hasDiscount) =>
        new(plan, name, description, amount, hasDiscount ? Discounts.GetValueOrDefault(plan) : null);

    public int GetAmount(PremiumPlan plan) => plan switch
    {
        PremiumPlan.MonthlySubscription => MonthlyAmount,
        PremiumPlan.AnnualSubscription => AnnualAmount,
        PremiumPlan.LifetimeAccess => LifetimeAmount,
        _ => 0
    };

    /// <summary>
    /// Why the user cannot buy the plan, or null.
    /// </summary>
    public static string? GetCheckoutError(UserModel user, PremiumPlan plan)
    {
        if (plan.IsFreeOrTrial())
            return string.Format(UserAccount.UpgradeToPremium_Error_InvalidPlan, plan.GetPlanName());
        if (user.CurrentPlan.IsLifetimeAccess())
            return UserAccount.UpgradeToPremium_Error_AlreadyLifetime;
        if (user.CurrentPlan == plan && Accounts.HasActivePlan(user))
            return string.Format(UserAccount.UpgradeToPremium_Error_SamePlan, plan.GetPlanName());
        return null;
    }

    public string NewPage(string userId, PremiumPlan? plan)
    {
        var id = Guid.NewGuid().ToString("N");
        _pages[id] = (userId, plan);
        return id;
    }

    public (string UserId, PremiumPlan? Plan)? FindPage(string id) =>
        _pages.TryGetValue(id, out var page) ? page : null;

    /// <summary>
    /// For tests: sets the plan of the user (a subscription renews automatically, for the amount of
    /// the price list).
    /// </summary>
    public void SetPlan(string email, PremiumPlan plan, DateTime expirationUtc)
    {
        accounts.SetPlan(email, plan, expirationUtc);
        var user = accounts.FindUserByEmail(email)!;
        user.IsAutoRenewed = plan.IsSubscription();
        user.SubscriptionAmount = GetAmount(plan);
    }
}

public class TestPlanRequest
{
    public string Email { get; set; } = "";
    public PremiumPlan Plan { get; set; }
    public DateTime? ExpirationUtc { get; set; }
}

public class TestRoleRequest
{
    public string Email { get; set; } = "";
    public UserRole Role { get; set; }
}

public class TestCourseTokenRequest
{
    public string Email { get; set; } = "";
    public string CourseId { get; set; } = "";
}

public static class AccountRoutes
{
    private static readonly HttpClient Library = new();

    public static void MapAccount(this WebApplication app)
    {
        var accounts = app.Services.GetRequiredService<Accounts>();
        var billing = new Billing(accounts);

        // The counts come from the library's own routes, as any client reads them.
        app.MapGet(ApiRoutes.GetPricingTable, async (HttpContext context) =>
        {
            var user = accounts.GetUser(context);
            var origin = $"{context.Request.Scheme}://{context.Request.Host}/";
            int total = await Library.GetFromJsonAsync<int>(origin + ApiRoutes.TabLibraryGetTablaturesCount);
            int free = await Library.GetFromJsonAsync<int>(origin + ApiRoutes.TabLibraryGetFreeTablaturesCount);
            return Results.Ok(billing.GetPricingTable(user?.CurrentPlan ?? PremiumPlan.FreeAccount, total, free));
        });

        // No trial starts by itself here: the reply says why, with the user unchanged.
        app.MapPost(ApiRoutes.StartTrialPeriod, (HttpContext context) =>
        {
            var user = accounts.GetUser(context);
            if (user is null)
                return Results.Unauthorized();

            string reason = user.TrialDays <= 0 ? UserAccount.Trial_Error_AlreadyUsed
                : Accounts.HasActivePlan(user) ? UserAccount.Trial_Error_AlreadyPremium
                : UserAccount.Trial_Error_Unavailable;
            return Results.Ok(new StartTrialResponse { User = user, TrialStarted = false, DenyReasonPhrase = reason });
        });

        // The address of a checkout page; the plan stays as it is.
        app.MapPost(ApiRoutes.Checkout, (HttpContext context, UpgradeToPremiumRequest request) =>
        {
            var user = accounts.GetUser(context);
            if (user is null)
                return Results.Unauthorized();

            var error = Billing.GetCheckoutError(user, request.SelectedPlan);
            if (error is not null)
                return Results.BadRequest(new BadRequestPayload(error));

            var id = billing.NewPage(user.Id, request.SelectedPlan);
            return Results.Ok($"{context.Request.Scheme}://{context.Request.Host}/billing/checkout/{id}");
        });

        // true stops the renewal at the end of the period, false resumes it.
        app.MapPost(ApiRoutes.CancelOrRenewSubscription, (HttpContext context, [FromBody] bool destroyPremium) =>
        {
            var user = accounts.GetUser(context);
            if (user is null)
                return Results.Unauthorized();
            if (!user.CurrentPlan.IsSubscription() || !Accounts.HasActivePlan(user))
                return Results.BadRequest(new BadRequestPayload(UserAccount.Subscription_Error_NoSubscription));

            user.IsAutoRenewed = !destroyPremium;
            return Results.Ok(new CancelOrRenewSubscriptionResponse { CancelsAtPeriodEnd = !user.IsAutoRenewed });
        });

        app.MapPost(ApiRoutes.CancelPastDueSubscription, (HttpContext context) =>
        {
            var user = accounts.GetUser(context);
            if (user is null)
                return Results.Unauthorized();
            if (!user.CurrentPlan.IsSubscription())
                return Results.BadRequest(new BadRequestPayload(UserAccount.Subscription_Error_NoSubscription));

            user.IsAutoRenewed = false;
            return Results.NoContent();
        });

        // The portal and the payment method belong to a subscriber.
        app.MapPost(ApiRoutes.CustomerPortal, (HttpContext context, BillingPortalOptions options) => PortalPage(context));
        app.MapPost(ApiRoutes.UpdatePaymentMethod, (HttpContext context, BillingPortalOptions options) => PortalPage(context));

        IResult PortalPage(HttpContext context)
        {
            var user = accounts.GetUser(context);
            if (user is null)
                return Results.Unauthorized();
            if (!user.CurrentPlan.IsSubscription())
                return Results.BadRequest(new BadRequestPayload(UserAccount.Subscription_Error_NoSubscription));

            var id = billing.NewPage(user.Id, null);
            return Results.Ok($"{context.Request.Scheme}://{context.Request.Host}/billing/portal/{id}");
        }

        // The pages the browser opens: they take no payment and change nothing.
        app.MapGet("billing/checkout/{id}", (string id) =>
        {
            if (billing.FindPage(id) is not { Plan: PremiumPlan plan })
                return Results.NotFound();
            return Results.Text($"Stand-in checkout: {plan.GetPlanName()}, {billing.GetAmount(plan).ToPrice()}.\n" +
                                "No payment is taken here; the plan stays as it is.");
        });

        app.MapGet("billing/portal/{id}", (string id) =>
            billing.FindPage(id) is null
                ? Results.NotFound()
                : Results.Text("Stand-in customer portal: no payment method is kept here; nothing changes."));

        // Test only: sets the plan (or the trial) of the user of the email.
        app.MapPost("test/plan", (TestPlanRequest request) =>
        {
            if (accounts.FindUserByEmail(request.Email) is null)
                return Results.NotFound();

            var expiration = request.ExpirationUtc ?? DateTime.UtcNow.AddDays(request.Plan == PremiumPlan.AnnualSubscription ? 365 : 30);
            billing.SetPlan(request.Email, request.Plan, expiration);
            return Results.NoContent();
        });

        // Test only: sets the role (User or Admin) of the user of the email.
        app.MapPost("test/role", (TestRoleRequest request) =>
        {
            if (accounts.FindUserByEmail(request.Email) is null)
                return Results.NotFound();

            accounts.SetRole(request.Email, request.Role);
            return Results.NoContent();
        });

        // Test only: gives the user of the email the token of a course, as a purchase would.
        app.MapPost("test/course-token", (TestCourseTokenRequest request) =>
        {
            if (accounts.FindUserByEmail(request.Email) is null)
                return Results.NotFound();

            accounts.GrantCourseToken(request.Email, request.CourseId);
            return Results.NoContent();
        });
    }
}
