// Stand-in for Spine's inspector attributes that pick a slot or an attachment name from a skeleton field; they only keep their arguments. Global, as the game names them without a namespace import.
using UnityEngine;

public class SpineSlot : PropertyAttribute
{
	public readonly string startsWith;
	public readonly string dataField;
	public readonly bool containsBoundingBoxes;

	public SpineSlot(string startsWith = "", string dataField = "", bool containsBoundingBoxes = false)
	{
		this.startsWith = startsWith;
		this.dataField = dataField;
		this.containsBoundingBoxes = containsBoundingBoxes;
	}
}

public class SpineAttachment : PropertyAttribute
{
	public readonly bool currentSkinOnly;
	public readonly bool returnAttachmentPath;
	public readonly bool placeholdersOnly;
	public readonly string slotField;
	public readonly string dataField;

	public SpineAttachment(bool currentSkinOnly = true, bool returnAttachmentPath = false, bool placeholdersOnly = false, string slotField = "", string dataField = "")
	{
		this.currentSkinOnly = currentSkinOnly;
		this.returnAttachmentPath = returnAttachmentPath;
		this.placeholdersOnly = placeholdersOnly;
		this.slotField = slotField;
		this.dataField = dataField;
	}
}
