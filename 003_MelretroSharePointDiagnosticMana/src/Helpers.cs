using System;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    public static class Helpers
    {
        /// <summary>1 if one is greater than two, -1 if it is less, 0 if they are equal.</summary>
        public static int CompareInt(int one, int two)
        {
            return one > two ? 1 : (one < two ? -1 : 0);
        }

        /// <summary>
        /// Compares dotted version strings part by part as numbers, a missing part counting as 0:
        /// "4.0.30319.0" against "2.0.50727.0" gives 1.
        /// </summary>
        public static int CompareVersionString(string one, string two)
        {
            string[] a = one.Split('.');
            string[] b = two.Split('.');
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                int result = CompareInt(i < a.Length ? int.Parse(a[i]) : 0, i < b.Length ? int.Parse(b[i]) : 0);
                if (result != 0)
                    return result;
            }
            return 0;
        }
    }
}
