namespace SELMELIN.Data
{
    /// <summary>
    /// quote_offer.status: SaveOffer saves with 1 by default; offers above 1 count in the
    /// rankings, and offer items take 3 when accepted and 4 when declined.
    /// </summary>
    public enum eOfferStatus
    {
        notSubmitted = 0,
        Saved = 1,
        Submitted = 2,
        Accepted = 3,
        Rejected = 4
    }

    /// <summary>
    /// quote_offer_item.status, on the scale of eOfferStatus (3 accepted, 4 declined).
    /// </summary>
    public enum OfferItemStatus
    {
        Runner_Up = 5
    }

    /// <summary>
    /// quote_offer_item_history.action_type.
    /// </summary>
    public enum eActionType
    {
        Updated = 1,
        Deleted = 2
    }

    /// <summary>
    /// How many of the cheapest offers count as top offers where a ranking is shown.
    /// </summary>
    public enum OfferInTopRankingArea
    {
        MyRunningRequests = 3
    }
}
