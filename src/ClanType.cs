using System;

    /// <summary>
    /// Enum, that contains the different clan types
    /// </summary>
    public enum ClanType {
		/// <summary>
		/// The clan is closed
		/// new members are not allowed anymore
		/// </summary>
        Closed,
		/// <summary>
		/// It is required to have an invite for joining the clan
		/// </summary>
        InviteOnly,
		/// <summary>
		/// The clan is open for everyone
		/// </summary>
        Open
    }
