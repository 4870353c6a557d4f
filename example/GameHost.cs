using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the engine's part: registers each scene's root objects, loads the first scene, runs frames
/// and turns typed commands into the messages NGUI's camera would send.
/// </summary>
public class GameHost
{
	private const int DragSteps = 5;

	private readonly TextWriter _out;

	public GameHost(TextWriter output)
	{
		_out = output ?? TextWriter.Null;
	}

	#region Scenes
	/// <summary>
	/// Only the roots that nothing in the code creates: everything else the code finds by path
	/// (created on demand) or adds with GetComponent.
	/// </summary>
	public static void RegisterScenes()
	{
		// The first scene only hands over to "Main".
		Engine.RegisterScene("Loading", () => new GameObject("SceneDebug").AddComponent<SceneDebugController>());

		// The UI (kept across scenes) and the title backdrop showing the first save's shop front.
		Engine.RegisterScene("Main", () => {
			GameObject ui = new GameObject("UI Root");
			ui.AddComponent<PersistentController>();
			_BuildTrainButtons(ui.transform.Find("Camera/Container_Center/Container_TrainingMenu/TrainButtons"));
			_BuildPrepareSlots(ui.transform.Find("Camera/Container_Menu/Container_Map/Panel_TownMap/Panel_Prepare"));
			_BuildDecorateTable(ui.transform.Find("Camera/Container_Center/Container_DecorateMenu/Table"));
			new GameObject("Title Shopfront").AddComponent<ShopFrontController>();
		});

		// The shop: GuiGlobals.StartShop looks up "/World"; WorldController uses Camera.main.
		Engine.RegisterScene("Shop", () => {
			new GameObject("World").AddComponent<WorldController>();
			GameObject camera = new GameObject("2D Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<tk2dCamera>();
		});

		Engine.RegisterScene("Puzzle", _BuildPuzzle);

		Engine.RegisterScene("Cutscene", () => new GameObject("Cutscene").AddComponent<CutsceneController>());
	}

	/// <summary>
	/// The training menu walks the toggles under TrainButtons, each named after what it trains,
	/// rather than looking them up, so nothing else creates them; they are one group, and strength
	/// starts chosen.
	/// </summary>
	private static void _BuildTrainButtons(Transform buttons)
	{
		foreach (string stat in new[] { "Strength", "Cardio", "Random" }) {
			Transform toggle = buttons.Find(stat);
			toggle.Find("Label").gameObject.AddComponent<UILabel>().text = stat;
			UIToggle t = toggle.gameObject.AddComponent<UIToggle>();
			t.group = 1;
			t.value = stat == "Strength";
		}
	}

	/// <summary>
	/// The town panel counts its belt and companion slots from these children: a belt holds at
	/// most 8 items and AddCompanion fills slots 0 to 3.
	/// </summary>
	private static void _BuildPrepareSlots(Transform prepare)
	{
		for (int i = 0; i < 8; i++) {
			prepare.Find("Belt/BeltItem" + i);
		}
		for (int i = 0; i < 4; i++) {
			prepare.Find("Pets/Companion" + i);
		}
	}

	/// <summary>
	/// The decorate menu makes a category button of each child, named after the category; these
	/// are the ones a shop can show (WorldController.UpdateDecoration).
	/// </summary>
	private static void _BuildDecorateTable(Transform table)
	{
		foreach (string category in new[] { "Roof", "Floor", "Wallpaper", "Fence", "Doors", "Carpet", "Front_Mat", "Left_Decor", "Right_Decor" }) {
			table.Find(category);
		}
	}

	/// <summary>
	/// The dungeon battle: the managers reached through their Instance, the hero (tagged and with a
	/// collider, so enemies get OnTriggerEnter) and the enemy template the pool is cloned from.
	/// </summary>
	private static void _BuildPuzzle()
	{
		GameObject templates = new GameObject("Templates");
		templates.SetActive(false);
		GameObject enemy = new GameObject("Enemy");
		enemy.transform.SetParent(templates.transform, false);
		EnemyScript enemyScript = enemy.AddComponent<EnemyScript>();
		enemy.AddComponent<BoxCollider>().size = new Vector3(30, 40, 20);
		enemy.AddComponent<tk2dSprite>();
		enemy.AddComponent<tk2dSpriteAnimator>();

		GameObject props = new GameObject("Scene Props");
		ScenePropManager propManager = props.AddComponent<ScenePropManager>();
		propManager.m_BackgroundTexture = props.transform.Find("Background").gameObject.AddComponent<tk2dTiledSprite>();
		propManager.m_GroundTexture = props.transform.Find("Ground").gameObject.AddComponent<tk2dTiledSprite>();

		BattleManager battle = new GameObject("Battle Manager").AddComponent<BattleManager>();
		battle.m_EnemyTemplate = enemyScript;
		battle.m_SceneManager = propManager;

		BattleObjectManager objects = new GameObject("Battle Objects").AddComponent<BattleObjectManager>();
		objects.m_Particleinfos = new List<ParticleInfo> { _Particle("Slash_00"), _Particle("Explosion") };

		new GameObject("Followers").AddComponent<FollowerManager>().m_Followers = new List<FollowerScript>();
		new GameObject("Inventory").AddComponent<InventoryScript>();
		new GameObject("Puzzle Pieces").AddComponent<PuzzlePieceManager>();

		GameObject hero = new GameObject("Hero");
		hero.tag = "PlayerTag";
		hero.AddComponent<BoxCollider>().size = new Vector3(30, 40, 20);
		GameObject heroCamera = hero.transform.Find("Main Camera").gameObject;
		heroCamera.tag = "MainCamera";
		heroCamera.transform.localPosition = new Vector3(0, 0, -10);
		heroCamera.AddComponent<Camera>();
		HeroScript heroScript = hero.AddComponent<HeroScript>();
		heroScript.m_CharacterObjectScript = hero.transform.Find("Character").gameObject.AddComponent<HeroCharacterObject>();
	}

	/// <summary>
	/// No particle art: the entry exists and its system is empty, which the battle code allows.
	/// </summary>
	private static ParticleInfo _Particle(string name)
	{
		ParticleInfo info = (ParticleInfo)Activator.CreateInstance(typeof(ParticleInfo), true);
		info.m_ParticleName = name;
		return info;
	}
	#endregion

	#region Running
	/// <summary>
	/// Registers the scenes, loads the first one and runs a second of frames, which brings up the start menu.
	/// </summary>
	public void Start()
	{
		RegisterScenes();
		SceneManager.LoadScene("Loading");
		Engine.Run(1f);
	}

	/// <summary>
	/// Runs one command line; false once the game should end.
	/// </summary>
	public bool Execute(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return true;
		}
		string rest = string.Join(" ", words.Skip(1));
		switch (words[0]) {
		case "quit":
			return false;
		case "screen":
			foreach (string s in ScreenLines()) {
				_out.WriteLine(s);
			}
			return true;
		case "wait":
			Engine.Run(_Float(rest, 0f));
			break;
		case "mouse":
			if (words.Length == 3) {
				Input.mousePosition = new Vector3(_Float(words[1], 0f), _Float(words[2], 0f), 0f);
			}
			break;
		case "click":
		case "rightclick":
			_Click(rest, words[0] == "click" ? -1 : -2);
			break;
		case "hover":
			_Hover(words);
			break;
		case "type":
			_Type(words);
			break;
		case "drag":
			_Drag(words);
			break;
		default:
			_out.WriteLine("unknown command: " + words[0]);
			return true;
		}
		Engine.Run(2 * Engine.FrameSeconds);
		return true;
	}

	private void _Click(string path, int touchId)
	{
		GameObject go = _Target(path);
		if (go == null) {
			return;
		}
		UICamera.currentTouchID = touchId;
		Engine.Send(go, "OnPress", true);
		Engine.Send(go, "OnPress", false);
		Engine.Send(go, "OnClick");
		UICamera.currentTouchID = -1;
	}

	private void _Hover(string[] words)
	{
		string last = words[words.Length - 1];
		if (words.Length < 3 || (last != "on" && last != "off")) {
			_out.WriteLine("usage: hover PATH on|off");
			return;
		}
		GameObject go = _Target(string.Join(" ", words.Skip(1).Take(words.Length - 2)));
		if (go != null) {
			Engine.Send(go, "OnHover", last == "on");
		}
	}

	/// <summary>
	/// The path is the longest run of words that names an object; the words after it are the text.
	/// </summary>
	private void _Type(string[] words)
	{
		for (int n = words.Length - 1; n >= 1; n--) {
			GameObject go = Find(string.Join(" ", words.Skip(1).Take(n)));
			if (go == null) {
				continue;
			}
			UILabel label = go.GetComponents<UILabel>().FirstOrDefault();
			if (label == null) {
				_out.WriteLine("no label at " + PathOf(go));
				return;
			}
			label.text = string.Join(" ", words.Skip(1 + n));
			return;
		}
		_out.WriteLine("no such object: " + string.Join(" ", words.Skip(1)));
	}

	/// <summary>
	/// Press on the object, move the mouse to X Y over a few frames sending OnDrag, release.
	/// </summary>
	private void _Drag(string[] words)
	{
		float x, y;
		if (words.Length < 4 || !_TryFloat(words[words.Length - 2], out x) || !_TryFloat(words[words.Length - 1], out y)) {
			_out.WriteLine("usage: drag PATH X Y");
			return;
		}
		GameObject go = _Target(string.Join(" ", words.Skip(1).Take(words.Length - 3)));
		if (go == null) {
			return;
		}
		UICamera.currentTouchID = -1;
		Engine.Send(go, "OnPress", true);
		Engine.Send(go, "OnDragStart");
		Vector3 from = Input.mousePosition;
		Vector3 to = new Vector3(x, y, 0f);
		for (int i = 1; i <= DragSteps; i++) {
			Vector3 next = Vector3.Lerp(from, to, i / (float)DragSteps);
			Vector2 delta = next - Input.mousePosition;
			Input.mousePosition = next;
			Engine.Send(go, "OnDrag", delta);
			Engine.Frame();
		}
		Engine.Send(go, "OnDragEnd");
		Engine.Send(go, "OnPress", false);
	}

	private GameObject _Target(string path)
	{
		GameObject go = Find(path);
		if (go == null) {
			_out.WriteLine("no such object: " + path);
		} else if (!go.activeInHierarchy) {
			_out.WriteLine("not active: " + path);
			go = null;
		}
		return go;
	}

	private static float _Float(string s, float fallback)
	{
		float f;
		return _TryFloat(s, out f) ? f : fallback;
	}

	private static bool _TryFloat(string s, out float f)
	{
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
	}
	#endregion

	#region Paths
	/// <summary>
	/// The object at a path as `screen` prints it, or null. Walks the tree without creating anything.
	/// </summary>
	public static GameObject Find(string path)
	{
		IEnumerable<Transform> level = Engine.Roots.Select(r => r.transform);
		Transform found = null;
		foreach (string part in path.Trim().Trim('/').Split('/')) {
			found = _Named(level, part);
			if (found == null) {
				return null;
			}
			level = found.Cast<Transform>();
		}
		return found.gameObject;
	}

	/// <summary>
	/// Siblings sharing a name are told apart as "Name", "Name#2", "Name#3"...
	/// </summary>
	private static Transform _Named(IEnumerable<Transform> level, string part)
	{
		string name = part;
		int index = 1;
		int hash = part.LastIndexOf('#');
		if (hash > 0 && int.TryParse(part.Substring(hash + 1), out index)) {
			name = part.Substring(0, hash);
		} else {
			index = 1;
		}
		return level.Where(t => t.name == name).Skip(index - 1).FirstOrDefault();
	}

	public static string PathOf(GameObject go)
	{
		string path = _Step(go.transform);
		for (Transform t = go.transform.parent; t != null; t = t.parent) {
			path = _Step(t) + "/" + path;
		}
		return path;
	}

	private static string _Step(Transform t)
	{
		IEnumerable<Transform> siblings = t.parent != null ? t.parent.Cast<Transform>() : Engine.Roots.Select(r => r.transform);
		int index = 1;
		foreach (Transform s in siblings) {
			if (s == t) {
				break;
			}
			if (s.name == t.name) {
				index++;
			}
		}
		return index == 1 ? t.name : t.name + "#" + index;
	}
	#endregion

	#region Screen
	/// <summary>
	/// Each active object that shows something: its path, then its texts, sprite names and control states.
	/// </summary>
	public static List<string> ScreenLines()
	{
		List<string> lines = new List<string>();
		foreach (GameObject root in Engine.Roots) {
			_AddLines(root.transform, _Step(root.transform), lines);
		}
		return _Fold(lines);
	}

	/// <summary>
	/// A run of same-named siblings showing the same thing (e.g. a hundred scenery props) prints as
	/// its first line and a count.
	/// </summary>
	private static List<string> _Fold(List<string> lines)
	{
		List<string> folded = new List<string>();
		for (int i = 0; i < lines.Count; i++) {
			int j = i + 1;
			while (j < lines.Count && _Alike(lines[i], lines[j])) {
				j++;
			}
			folded.Add(lines[i]);
			if (j - i > 2) {
				folded.Add(string.Format("  ... {0} more alike, to {1}", j - i - 1, lines[j - 1].Substring(0, lines[j - 1].IndexOf(": "))));
				i = j - 1;
			}
		}
		return folded;
	}

	private static readonly Regex _Numbered = new Regex("#[0-9]+: ");

	private static bool _Alike(string a, string b)
	{
		return _Numbered.Replace(a, ": ") == _Numbered.Replace(b, ": ");
	}

	private static void _AddLines(Transform t, string path, List<string> lines)
	{
		if (!t.gameObject.activeSelf) {
			return;
		}
		string shows = Shows(t.gameObject);
		if (shows.Length > 0) {
			lines.Add(path + ": " + shows);
		}
		foreach (Transform child in t) {
			_AddLines(child, path + "/" + _Step(child), lines);
		}
	}

	/// <summary>
	/// What the object's enabled widgets show, e.g. "Start" [btn_bg] (button enabled); a text or
	/// sprite faded to alpha 0 shows nothing.
	/// </summary>
	public static string Shows(GameObject go)
	{
		List<string> parts = new List<string>();
		foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>()) {
			Color? color = c is UIWidget ? ((UIWidget)c).color : c is tk2dTextMesh ? ((tk2dTextMesh)c).color : c is tk2dBaseSprite ? ((tk2dBaseSprite)c).color : (Color?)null;
			if (!c.enabled || (color.HasValue && color.Value.a == 0f)) {
				continue;
			}
			if (c is UILabel) {
				_Text(parts, ((UILabel)c).text);
			} else if (c is tk2dTextMesh) {
				_Text(parts, ((tk2dTextMesh)c).text);
			} else if (c is UISprite) {
				_Sprite(parts, ((UISprite)c).spriteName);
			} else if (c is tk2dBaseSprite) {
				tk2dSpriteDefinition sprite = ((tk2dBaseSprite)c).CurrentSprite;
				_Sprite(parts, sprite != null ? sprite.name : null);
			} else if (c is UIButton) {
				parts.Add(((UIButton)c).isEnabled ? "(button enabled)" : "(button disabled)");
			} else if (c is UIToggle) {
				parts.Add(((UIToggle)c).value ? "(toggle on)" : "(toggle off)");
			} else if (c is UIProgressBar) {
				parts.Add(string.Format(CultureInfo.InvariantCulture, "(value {0:0.##})", ((UIProgressBar)c).value));
			}
		}
		return string.Join(" ", parts);
	}

	private static void _Text(List<string> parts, string text)
	{
		if (!string.IsNullOrEmpty(text)) {
			parts.Add("\"" + text.Replace("\n", "\\n") + "\"");
		}
	}

	private static void _Sprite(List<string> parts, string name)
	{
		if (!string.IsNullOrEmpty(name)) {
			parts.Add("[" + name + "]");
		}
	}
	#endregion
}
