using UnityEngine;

/// <summary>
/// Tutorial pointer. Prefab: this component on an arrow sprite drawn pointing down ("S") with its
/// pivot on the tip. The direction ("S", "SW", "E", ...) names where the arrow points; the tip is
/// placed on the given point, or on the matching edge of a world object.
/// </summary>
public class TutorialArrow : MonoBehaviour
{
	private void Awake()
	{
		hide();
	}

	/// <summary>
	/// At a world object: the tip sits on the edge of targetSize that faces the arrow.
	/// </summary>
	public void show(Vector3 position, string direction, Vector3 targetSize, string balanceId)
	{
		Vector2 dir = Direction(direction);
		show((Vector2)position - new Vector2(dir.x * targetSize.x, dir.y * targetSize.y) * 0.5f, direction);
	}

	public void show(Vector2 position, string direction)
	{
		Vector2 dir = Direction(direction);
		transform.position = new Vector3(position.x, position.y, transform.position.z);
		// The sprite points down; rotating by this angle turns it toward dir.
		transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(dir.x, -dir.y) * Mathf.Rad2Deg, Vector3.forward);
		showComponents(true);
	}

	public void hide()
	{
		showComponents(false);
	}

	public void ChangeToGuiLayer(bool toGui)
	{
		int layer = LayerMask.NameToLayer(toGui ? "Gui" : "Default");
		foreach (Transform t in GetComponentsInChildren<Transform>()) t.gameObject.layer = layer;
	}

	private static Vector2 Direction(string direction)
	{
		Vector2 dir = Vector2.zero;
		if (direction.Contains("N")) dir.y = 1;
		if (direction.Contains("S")) dir.y = -1;
		if (direction.Contains("E")) dir.x = 1;
		if (direction.Contains("W")) dir.x = -1;
		return dir;
	}

	private void showComponents(bool isTrue)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) r.enabled = isTrue;
	}
}
