using System;

namespace DunkMaster
{
	/// <summary>The attachments a slot shows, one per artifact level.</summary>
	[Serializable]
	public class SpineAttachmentHolder
	{
		public string SlotName;
		public string[] AttachmentNames;
	}
}
