namespace BraraRen.Mobile.Core.Screens.Rewards;


/// <summary>
/// Defines the configuration modes for rewards screen setup.
/// </summary>
public enum RewardScreenSetupMode
{
    /// <summary>
    /// Selects which setup step the rewards screen opens on: choosing a number when several matches
    /// exist, or entering a verification code.
    /// </summary>
    SetNumberForMultipleMatch,
    EnterVerificationCode,
};

/// <summary>
/// Describes the rewards page grid.
/// </summary>
public enum RewardsPageGridRow
{
    /// <summary>
    /// Row indices of the rewards page grid, in top-to-bottom order.
    /// </summary>
    Header = 0,

    BalanceContent = 1,

    MainContent = 2,
}

/// <summary>
/// The mode for the rewards screen.
/// </summary>
public enum RewardsScreenMode
{
    /// <summary>
    /// NotSetup is the first member and so the default; the offers and history modes apply once
    /// rewards are set up.
    /// </summary>
    NotSetup,
    Offers,
    History,
}

/// <summary>
/// The mode for the offers screen.
/// </summary>
public enum RewardsScreenOffersMode
{
    /// <summary>
    /// Filters the offers list; All is the default value.
    /// </summary>
    All,
    JustForYou,
    Activated,
}
