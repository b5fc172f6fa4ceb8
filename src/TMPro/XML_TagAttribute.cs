/*
 * Describes a parsed attribute by its name hash, value type, value span and value hash.
 */
namespace TMPro
{
	public struct XML_TagAttribute
	{
		public int nameHashCode;

		public TagType valueType;

		public int valueStartIndex;

		public int valueLength;

		public int valueHashCode;
	}
}
