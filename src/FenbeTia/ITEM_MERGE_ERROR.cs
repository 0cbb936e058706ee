/*
 * Three merge error codes; the default value 0 is NOT_ENOUGH_MATERIAL.
 */
namespace FenbeTia
{
	public enum ITEM_MERGE_ERROR
	{
		NOT_ENOUGH_MATERIAL,
		WRONG_MATERIAL,
		EQUIPPED_MATERIAL,
	}
}
