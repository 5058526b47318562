/*
 * One inbox message as read from the backend; the server fields are readonly, while claimed and
 * claimInProgress are client flags set by InboxClaimRequestsManager.
 */
using System;

public class InboxEntryRO {
    public readonly string id;
    public readonly int from; // uuid
    public readonly int to; // uuid
    public readonly InventoryType inventory_id;
    public readonly InboxItemType type;
    public readonly string title;
    public readonly string message;
    public readonly int qty;
    public readonly string item_id;
    public readonly ActionType action_type;
    public readonly DateTime create_time;
    public readonly DateTime expiration_time;
    public readonly DateTime claimed_at;
    public readonly object[] message_params;
    public bool claimed;
    public bool claimInProgress;
}
