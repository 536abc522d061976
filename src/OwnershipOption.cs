/// <summary>Options for ownership transfer which apply to PhotonViews and define their ownership behaviour.</summary>
public enum OwnershipOption
{
	/// <summary>Ownership is fixed, locked on the initial owner.</summary>
    Fixed,

	/// <summary>Ownership is allowed to be transfered to anybody.</summary>
    Takeover,

	/// <summary>Ownership can be requested and can be transfered only by the owner's approval.</summary>
    Request
}
