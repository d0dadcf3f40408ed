namespace Obnedor
{
	/// <summary>
	/// 見た目アイテムの種類. The names are the type tokens of the resource names
	/// ("fi_&lt;type&gt;_&lt;file&gt;", parsed by name), numbered from 0 without gaps.
	/// </summary>
	public enum IconItemType
	{
		unknown,
		/// <summary>種類を問わない(全アイテムのタブ)</summary>
		Null,
		body,
		head,
		tail,
		accessory1,
		background,
	}
}
