/// <summary>
/// Inventory value object with read-write string type, Guid and owner UUID.
/// </summary>
public interface IInventoryVO {
	string type {
		get;
		set;
	}

	string Guid {
		get;
		set;
	}

	string OwnerUuid {
		get;
		set;
	}
}
