// Stand-in for TextMeshPro's TextMeshProUGUI (TMPro): a text element in the UI.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
