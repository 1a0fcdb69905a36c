// Stand-in for NGUI 2.x's NGUIMath: only the world-space bounds of the widgets under a transform. As in
// NGUI 2.x a widget is one unit square scaled by its transform, placed by its pivot (rotation ignored).
using UnityEngine;

public static class NGUIMath
{
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(trans.position, Vector3.zero);

		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
		{
			// Pivot offset: the widget spans x in [ox, ox + 1] and y in [oy - 1, oy] of its scale.
			float ox = 0f, oy = 0f;
			UIWidget.Pivot p = w.pivot;
			if (p == UIWidget.Pivot.Top || p == UIWidget.Pivot.Center || p == UIWidget.Pivot.Bottom) ox = -0.5f;
			else if (p == UIWidget.Pivot.TopRight || p == UIWidget.Pivot.Right || p == UIWidget.Pivot.BottomRight) ox = -1f;
			if (p == UIWidget.Pivot.Left || p == UIWidget.Pivot.Center || p == UIWidget.Pivot.Right) oy = 0.5f;
			else if (p == UIWidget.Pivot.BottomLeft || p == UIWidget.Pivot.Bottom || p == UIWidget.Pivot.BottomRight) oy = 1f;

			Vector3 pos = w.transform.position;
			Vector3 s = w.transform.lossyScale;
			float x0 = pos.x + ox * s.x, x1 = pos.x + (ox + 1f) * s.x;
			float y0 = pos.y + (oy - 1f) * s.y, y1 = pos.y + oy * s.y;
			vMin = new Vector3(Mathf.Min(vMin.x, Mathf.Min(x0, x1)), Mathf.Min(vMin.y, Mathf.Min(y0, y1)), Mathf.Min(vMin.z, pos.z));
			vMax = new Vector3(Mathf.Max(vMax.x, Mathf.Max(x0, x1)), Mathf.Max(vMax.y, Mathf.Max(y0, y1)), Mathf.Max(vMax.z, pos.z));
		}
		return new Bounds((vMin + vMax) * 0.5f, vMax - vMin);
	}
}
