using System.Windows.Forms;

namespace ZaltaVex.Licensing.Core {
internal sealed class FillPanel : ContainerPanelBase
{
	/// <summary>
	/// <para>
	/// Initializes a new instance of the <see cref="FillPanel"/> class
	/// </para>
	/// </summary>
	public FillPanel() : base(null)
	{
		// Passes a null license to the base and fills its parent. InitializeLayout adds nothing.
		this.Dock = DockStyle.Fill;
	}

	protected internal override void InitializeLayout()
	{
	}
}
}
