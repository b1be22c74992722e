// Stand-in for InkPainter's sample mouse painter (Es.InkPainter.Sample): while enabled and the left mouse button is
// held, paints the mouse position on the shown canvases.
using UnityEngine;

namespace Es.InkPainter.Sample
{
	public class MousePainterDORROTIX : MonoBehaviour
	{
		void Update()
		{
			if (!Input.GetMouseButton(0))
				return;
			foreach (InkCanvas canvas in InkCanvas.canvases)
			{
				if (canvas.gameObject.activeInHierarchy)
					canvas.Paint(Input.mousePosition);
			}
		}
	}
}
