using System.Globalization;
using System.Linq;
using System.Text;

public static class LocaleUtils
{
    /// <summary>Vietnamese text without its accents: "Đặng Văn Ân" gives "Dang Van An".</summary>
    public static string normalizeNonAccentVietnamese(string text)
    {
        var letters = text.Normalize(NormalizationForm.FormD)
            .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray();
        return new string(letters).Normalize(NormalizationForm.FormC).Replace('đ', 'd').Replace('Đ', 'D');
    }
}
