/*
 * Carries data for a change event: a member name, the element involved, and optionally an item and
 * a CollectionChangeAction. Each constructor creates its own empty Stack, which callers reach
 * through the get-only ItemStack. The properties only read and write the matching internal fields.
 */
namespace ZaltaVex.Licensing.Core {
/// <summary>
/// <para>
/// Provides data for a change to a named element or collection.
/// </para>
/// </summary>
internal class CollectionChangedArgs : System.EventArgs
{
	internal string MemberName;
	internal object ElementValue;
	internal object ItemValue;
	internal System.ComponentModel.CollectionChangeAction ActionValue;
	internal System.Collections.Stack PendingItems;

	/// <summary>
	/// Item stays null, and Action keeps the enum default 0, which is none of Add, Remove or
	/// Refresh.
	/// </summary>
	public CollectionChangedArgs(string name, object element)
	{
		PendingItems = new System.Collections.Stack();
		this.MemberName = name;
		this.ElementValue = element;
	}

	public CollectionChangedArgs(string name, object element, object item, System.ComponentModel.CollectionChangeAction action)
	{
		PendingItems = new System.Collections.Stack();
		this.MemberName = name;
		this.ElementValue = element;
		this.ItemValue = item;
		this.ActionValue = action;
	}

	public string Name
	{
		set { MemberName = value; }
		get { return MemberName; }
	}

	public object Element
	{
		set { ElementValue = value; }
		get { return ElementValue; }
	}

	public object Item
	{
		set { ItemValue = value; }
		get { return ItemValue; }
	}

	public System.ComponentModel.CollectionChangeAction Action
	{
		set { ActionValue = value; }
		get { return ActionValue; }
	}

	public System.Collections.Stack ItemStack
	{
		get { return PendingItems; }
	}
}
}
