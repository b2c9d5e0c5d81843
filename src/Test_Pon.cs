/*
 * Shows the distances from a chosen object to the nearest objects on the "transform" layer along
 * its six local axes. GetObj parents this gizmo to that object at unit scale, or zeroes its scale
 * when given null. Update hides every label and, only while the scale is exactly one, calls the
 * three SetDrawLine methods. Each casts two opposite rays, stretches a named child cube to twice
 * the hit distance and shows that distance on a label placed at the ray's midpoint through
 * WorldToUIPoint; cubes for directions without a counted hit are collapsed to zero length.
 */
using UnityEngine;
using UnityEngine.UI;

public class Test_Pon : MonoBehaviour
{
	public Text textPlusX;
	public Text textMinusX;
	public Text textPlusY;
	public Text textMinusY;
	public Text textPlusZ;
	public Text textMinusZ;

	public Canvas canvasObj;
	public Camera cameraObj;
	public float xOffset;
	public float yOffset;

	/// <summary>
	/// Single shared instance; Awake keeps the first one created.
	/// </summary>
	public static Test_Pon Instance;

	/// <summary>
	/// The measured object, set by GetObj; every ray starts at its position and follows its local
	/// axes.
	/// </summary>
	public GameObject gameObj;

	/// <summary>
	/// Per-frame flags recording which directions got a counted hit; each SetDrawLine method checks
	/// the flags it sets to collapse the cubes left without one.
	/// </summary>
	bool is_plusX = false;
	bool is_minusX = false;
	bool is_plusY = false;
	bool is_minusY = false;
	bool is_plusZ = false;
	bool is_minusZ = false;

	float pon_Value;

	Vector3 vec;

	Vector3 vector3;

	RaycastHit hit;

	GameObject gameGO;

	void Awake()
	{
		// A second instance destroys its whole game object, so only one gizmo stays in the scene.
		if (Instance != null)
		{
			Destroy(this.gameObject);
		}
		else
		{
			Instance = this.GetComponent<Test_Pon>();
		}
	}

	void Start ()
	{}


	void Update ()
	{
		// Everything is reset at the start of the frame, so a label that no ray updates this frame
		// stays hidden.
		is_plusX = is_minusX = is_plusY = is_minusY = is_plusZ = is_minusZ = false;

		textPlusX.enabled
		= textMinusX.enabled
		= textPlusY.enabled
		= textMinusY.enabled
		= textPlusZ.enabled
		= textMinusZ.enabled
		= false;

		// GetObj sets a scale of one when attaching and zero when given null, so this check acts
		// as the on/off switch for measuring.
		if (this.transform.localScale == Vector3.one) {
			SetDrawLineX ();
			SetDrawLineY ();
			SetDrawLineZ ();
		}
	}

	/// <summary>
	/// Measures along the target's up and down axes, driving CubeX with textPlusX and Cube_X with
	/// textMinusX.
	/// </summary>
	void SetDrawLineY ()
	{
		vec = gameObj.transform.TransformDirection (Vector3.up);
		// Only the nearest hit within 1000 units on the "transform" layer is returned, so when
		// that hit has the target's own UUID nothing farther along this ray is measured.
		if (Physics.Raycast (gameObj.transform.position, vec, out hit, 1000, (1 << LayerMask.NameToLayer ("transform")))) {
			if (StartScript.GetUUID (gameObj) != StartScript.GetUUID (hit.transform.gameObject)) {
				float _distance = hit.distance;
				// Hits within 0.055 units are ignored, leaving this direction's cube collapsed and
				// its label hidden.
				if (Mathf.Abs (_distance) > 0.055f) {
					Debug.DrawLine (gameObj.transform.position, hit.point, Color.red);
					// The cube's local Y scale is twice the distance; e.g. a hit 1.5 units away
					// gives a scale of 3 and a label reading 1.50.
					pon_Value = 2 * _distance;

					gameGO = this.transform.Find ("CubeX").gameObject;
					gameGO.transform.localScale = new Vector3 (0.2f, pon_Value, 0.2f);
					is_plusX = true;

					WorldToUIPoint (textPlusX.gameObject, (hit.point + gameObj.transform.position) / 2);
					textPlusX.enabled = true;
					textPlusX.GetComponent<Text> ().text = string.Format ("{0:F2}",Mathf.Abs (_distance));
				}
			}
		}

		vec = gameObj.transform.TransformDirection (Vector3.down);
		if (Physics.Raycast (gameObj.transform.position, vec, out hit, 1000, (1 << LayerMask.NameToLayer ("transform")))) {
			if (StartScript.GetUUID (gameObj) != StartScript.GetUUID (hit.transform.gameObject)) {
				// The distance is negated here and again below, so the cube scale stays positive
				// and the label, using the absolute value, reads the same as the upward case.
				float _distance = -hit.distance;
				if (Mathf.Abs (_distance) > 0.055f) {
					Debug.DrawLine (gameObj.transform.position, hit.point, Color.red);
					pon_Value = 2 * -_distance;

					gameGO = this.transform.Find ("Cube_X").gameObject;
					gameGO.transform.localScale = new Vector3 (0.2f, pon_Value, 0.2f);
					is_minusX = true;

					WorldToUIPoint (textMinusX.gameObject, (hit.point + gameObj.transform.position) / 2);
					textMinusX.enabled = true;
					textMinusX.GetComponent<Text> ().text = string.Format ("{0:F2}",Mathf.Abs (_distance));
				}
			}
		}

		// Directions without a counted hit get a Y scale of zero so a cube stretched in an earlier
		// frame does not linger.
		if (is_plusX == false) {
			this.transform.Find ("CubeX").gameObject.transform.localScale = new Vector3 (0.2f, 0, 0.2f);
		}
		if (is_minusX == false) {
			this.transform.Find ("Cube_X").gameObject.transform.localScale = new Vector3 (0.2f, 0, 0.2f);
		}
	}

	/// <summary>
	/// Same pattern for the left and right axes, driving Cube_Y with textMinusY and CubeY with
	/// textPlusY.
	/// </summary>
	void SetDrawLineX ()
	{
		vec = gameObj.transform.TransformDirection (Vector3.left);
		if (Physics.Raycast (gameObj.transform.position, vec, out hit, 1000, (1 << LayerMask.NameToLayer ("transform")))) {
			if (StartScript.GetUUID (gameObj) != StartScript.GetUUID (hit.transform.gameObject)) {
				float _distance = -hit.distance;
				if (Mathf.Abs (_distance) > 0.055f) {
					Debug.DrawLine (gameObj.transform.position, hit.point, Color.red);
					pon_Value = 2 * -_distance;

					gameGO = this.transform.Find ("Cube_Y").gameObject;
					gameGO.transform.localScale = new Vector3 (0.2f, pon_Value, 0.2f);
					is_minusY = true;

					WorldToUIPoint (textMinusY.gameObject, (hit.point + gameObj.transform.position) / 2);
					textMinusY.enabled = true;
					textMinusY.GetComponent<Text> ().text = string.Format("{0:F2}",Mathf.Abs (_distance));
				}
			}
		}

		vec = gameObj.transform.TransformDirection (Vector3.right);
		if (Physics.Raycast (gameObj.transform.position, vec, out hit, 1000, (1 << LayerMask.NameToLayer ("transform")))) {
			if (StartScript.GetUUID (gameObj) != StartScript.GetUUID (hit.transform.gameObject)) {
				float _distance = hit.distance;
				if (Mathf.Abs (_distance) > 0.055f) {
					Debug.DrawLine (gameObj.transform.position, hit.point, Color.red);
					pon_Value = 2 * _distance;

					gameGO = this.transform.Find ("CubeY").gameObject;
					gameGO.transform.localScale = new Vector3 (0.2f, pon_Value, 0.2f);
					is_plusY = true;

					WorldToUIPoint (textPlusY.gameObject, (hit.point + gameObj.transform.position) / 2);
					textPlusY.enabled = true;
					textPlusY.GetComponent<Text> ().text = string.Format("{0:F2}",Mathf.Abs (_distance));
				}
			}
		}

		if (is_plusY == false) {
			this.transform.Find ("CubeY").gameObject.transform.localScale = new Vector3 (0.2f, 0, 0.2f);
		}
		if (is_minusY == false) {
			this.transform.Find ("Cube_Y").gameObject.transform.localScale = new Vector3 (0.2f, 0, 0.2f);
		}
	}

	/// <summary>
	/// Same pattern for the forward and back axes, driving CubeZ with textPlusZ and Cube_Z with
	/// textMinusZ.
	/// </summary>
	void SetDrawLineZ ()
	{
		vec = gameObj.transform.TransformDirection (Vector3.forward);
		if (Physics.Raycast (gameObj.transform.position, vec, out hit, 1000, (1 << LayerMask.NameToLayer ("transform")))) {
			if (StartScript.GetUUID (gameObj) != StartScript.GetUUID (hit.transform.gameObject)) {
				float _distance = hit.distance;
				if (Mathf.Abs (_distance) > 0.055f) {
					Debug.DrawLine (gameObj.transform.position, hit.point, Color.red);
					pon_Value = 2 * _distance;

					gameGO = this.transform.Find ("CubeZ").gameObject;
					gameGO.transform.localScale = new Vector3 (0.2f, pon_Value, 0.2f);
					is_plusZ = true;

					WorldToUIPoint (textPlusZ.gameObject, (hit.point + gameObj.transform.position) / 2);
					textPlusZ.enabled = true;
					textPlusZ.GetComponent<Text> ().text = string.Format("{0:F2}",Mathf.Abs (_distance));
				}
			}
		}

		vec = gameObj.transform.TransformDirection (Vector3.back);
		if (Physics.Raycast (gameObj.transform.position, vec, out hit, 1000, (1 << LayerMask.NameToLayer ("transform")))) {
			if (StartScript.GetUUID (gameObj) != StartScript.GetUUID (hit.transform.gameObject)) {
				float _distance = -hit.distance;
				if (Mathf.Abs (_distance) > 0.055f) {
					Debug.DrawLine (gameObj.transform.position, hit.point, Color.red);
					pon_Value = 2 * -_distance;

					gameGO = this.transform.Find ("Cube_Z").gameObject;
					gameGO.transform.localScale = new Vector3 (0.2f, pon_Value, 0.2f);
					is_minusZ = true;

					WorldToUIPoint (textMinusZ.gameObject, (hit.point + gameObj.transform.position) / 2);
					textMinusZ.enabled = true;
					textMinusZ.GetComponent<Text> ().text =string.Format("{0:F2}", Mathf.Abs (_distance));
				}
			}
		}

		if (is_plusZ == false) {
			this.transform.Find ("CubeZ").gameObject.transform.localScale = new Vector3 (0.2f, 0, 0.2f);
		}
		if (is_minusZ == false) {
			this.transform.Find ("Cube_Z").gameObject.transform.localScale = new Vector3 (0.2f, 0, 0.2f);
		}
	}

	/// <summary>
	/// Attaching moves the gizmo to the target's origin and turns it 180 degrees about Y; null
	/// leaves the parent as it is and only zeroes the scale, which stops Update from measuring.
	/// </summary>
	public void GetObj (GameObject obj)
	{
		if (obj != null) {
			gameObj = obj;
			this.transform.parent = obj.transform;
			this.transform.localPosition = Vector3.zero;
			this.transform.localRotation = Quaternion.Euler (new Vector3 (0, 180, 0));
			this.transform.localScale = Vector3.one;
		} else {
			this.transform.localScale = Vector3.zero;
		}
	}

	/// <summary>     
	/// 世界坐标到UGUI相对坐标 转换     
	/// </summary>     
	/// <param name="label">提示文本</param>  
	/// <param name="positionV3">用来生成提示文本的世界坐标</param>     
	public void  WorldToUIPoint(GameObject label, Vector3 positionV3)     
	{         
		// The screen point comes from lightCamera.fc when it is active, otherwise from
		// lightCamera.tc; if neither is active the label is moved to the origin.
		Vector3 _2DPos = Vector3.zero;
		if (lightCamera.fc.activeSelf) {
			_2DPos = lightCamera.fc.GetComponent<Camera> ().WorldToScreenPoint (positionV3);
		} else if (lightCamera.tc.activeSelf) {
			_2DPos = lightCamera.tc.GetComponent<Camera> ().WorldToScreenPoint (positionV3);
		}
		label.transform.position = _2DPos;
	}
}
