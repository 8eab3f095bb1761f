using UnityEngine;

/// <summary>
/// Simple handler for saving data belonging to a path on server
/// </summary>
public class StructureEntry {
	
	private StructureEntry _EntryAbove;
	
	private byte _IconId; // the server side id of the icon
	public byte IconId {
		get { return _IconId; }
		set { _IconId = value; }
	}

	public static StructureEntry GetRootEntry() {
		return new StructureEntry();
	}
	
	private StructureEntry() {}
	/// <summary>
	/// Initializes a new instance of the <see cref="StructureEntry"/> class.
	/// </summary>
	public StructureEntry(StructureEntry entryAbove, byte iconId, string path) {
		_EntryAbove = entryAbove;
		_IconId = iconId;
		_Path = path;
	}
	
	
	private StructureEntry[] _EntriesBelow = new StructureEntry[10];
	
	private string _Path = "Root";
	
	
	/// <summary>
	/// Adds the entry
	/// </summary>
	public void AddEntry(StructureEntry entry, short index) {
		_EntriesBelow [index] = entry;
	}
	
	/// <summary>
	/// Gets the <see cref="StructureEntry"/> at the spercified index.
	/// </summary>
	public StructureEntry GetEntry(short option) {
		if (option >= _EntriesBelow.Length) { 
			return null; 
		}
		return _EntriesBelow [option];
	}
	
	/// <summary>
	/// Gets the master <see cref="StructureEntry"/>.
	/// </summary>
	public StructureEntry GetMasterEntry() {
		return _EntryAbove;
	}

	/// <summary>
	/// Gets the entries <see cref="StructureEntry"/> below.
	/// </summary>
	public StructureEntry[] GetEntriesBelow() {
		return _EntriesBelow;
	}

	/// <summary>
	/// Gets the path.
	/// </summary>
	public string GetPath() {
		return _Path;
	}
}
