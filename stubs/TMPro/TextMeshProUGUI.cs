// Stand-in for TextMeshPro's canvas text component.
namespace TMPro
{
	public class TextMeshProUGUI : TMP_Text
	{
	}
}
