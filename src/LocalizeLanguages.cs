/*
 * Fills the text components on or under its GameObject with the localized string for key.value.
 * Awake makes sure LocalizationManager has a language loaded, Start writes the text, and
 * RefreshText writes it again on request. AssignText finds components lazily through
 * GetTextComponent when none are set.
 */
using PrivoTro.DragonFire;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LocalizeLanguages : MonoBehaviour
{
	[SerializeField]
	TextMeshPro _tmPro = null;

	[SerializeField]
	private TextMeshProUGUI _tmProUgui = null;

	[SerializeField]
	private UnityEngine.UI.Text _text = null;

	[SerializeField]
	private TextMesh _textmesh = null;

	[SerializeField]
	private TextMeshPro _NeTmPro = null;

	[SerializeField]
	private TextMeshProUGUI _NeTmProUgui = null;

	public bool initialized = false;

	public Keys key = new Keys();

	/// <summary>
	/// Runs before Start, so the tables exist before the first lookup.
	/// </summary>
	private void Awake()
	{
		//If LocalizationManager has no language loaded, load the selected language
		if (!LocalizationManager.Instance.IsLanguageLoaded)
		{
			LocalizationManager.Instance.LoadLanguage(LocalizationManager.Instance.SelectedLanaguage);
		}

	}

	private void Start()
	{
		AssignText();
	}

	/// <summary>
	/// Unescapes backslash-n again; ReadLocalizationText already does this for table text, so this
	/// only affects strings that still contain the escape.
	/// </summary>
	private string GetText()
	{
		return LocalizationManager.Instance.GetText(key.value).Replace("\\n", "\n");
	}


	[ContextMenu("Set localization text")]
	void AssignText()
	{
		// A component set in the Inspector alone does not mark the object initialized, so the
		// search still runs but only fills null references.
		if (!initialized || ((_tmPro == null) && (_tmProUgui == null) && (_text == null) && (_textmesh == null) && (_NeTmPro == null) && (_NeTmProUgui == null)))
		{
			GetTextComponent();
		}

		if (_tmPro != null)
		{
			if (!string.IsNullOrEmpty(key.value))
			{
				_tmPro.text = GetText();
			}
		}

		if (_NeTmPro != null)
		{
			if (!string.IsNullOrEmpty(key.value))
			{
				_NeTmPro.text = GetText();
			}
		}

		// Legacy Text and TextMesh are switched to the built-in Arial font; TextMeshPro components
		// keep their own font.
		if (_text != null)
		{
			if (!string.IsNullOrEmpty(key.value))
			{
				_text.font = LocalizationManager.Instance.UnityFont;
				_text.text = GetText();
			}
		}
		if (_tmProUgui != null)
		{
			if (!string.IsNullOrEmpty(key.value))
			{
				_tmProUgui.text = GetText();
			}
		}

		if (_NeTmProUgui != null)
		{
			if (!string.IsNullOrEmpty(key.value))
			{
				_NeTmProUgui.text = GetText();
			}
		}

		if (_textmesh != null)
		{
			if (!string.IsNullOrEmpty(key.value))
			{
				_textmesh.font = LocalizationManager.Instance.UnityFont;
				_textmesh.text = GetText();
			}
		}


	}

	[ContextMenu("Assign text component")]
	public void GetTextComponent()
	{
		// The TextMeshPro references come from two named children; plain Text and TextMesh are
		// searched anywhere under the object, inactive ones included.
		Transform elementGO = this.gameObject.transform.Find(DfTextCompnent.TmProTextGoName);


		if (_tmPro == null && elementGO != null)
			_tmPro = elementGO.GetComponent<TextMeshPro>();

		if (_tmProUgui == null && elementGO != null)
			_tmProUgui = elementGO.GetComponent<TextMeshProUGUI>();

		elementGO = this.gameObject.transform.Find(DfTextCompnent.NEWesternTextGoName);

		if (_NeTmPro == null && elementGO != null)
			_NeTmPro = elementGO.GetComponent<TextMeshPro>();

		if (_NeTmProUgui == null && elementGO != null)
			_NeTmProUgui = elementGO.GetComponent<TextMeshProUGUI>();


		if (_text == null)
			_text = this.gameObject.GetComponentInChildren<UnityEngine.UI.Text>(true);

		if (_textmesh == null)
			_textmesh = this.gameObject.GetComponentInChildren<TextMesh>(true);

		// Marks initialized once at least one component is found, so later calls skip the search.
		if (_tmPro != null || _tmProUgui != null || _text != null || _textmesh != null|| _NeTmPro != null || _NeTmProUgui != null)
			initialized = true;
	}
	/// <summary>
	/// Re-applies the text, for example after the language has been reloaded.
	/// </summary>
	public void RefreshText()
	{
		AssignText();
	}

}
