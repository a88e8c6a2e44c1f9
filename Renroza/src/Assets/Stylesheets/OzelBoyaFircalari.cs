/*
 * Registers, for each name in a fixed list, a lazily built solid brush resource that takes its
 * colour from a matching colour resource. The brush for a name is created only when the resource
 * is first requested, so the colour resources only need to be present by then.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Renroza.Assets.Stylesheets
{
    public static class OzelBoyaFircalari
    {
        private static readonly string[] RenkAdlari =
        {
            "Raven950",
            "GreyBlue50",
            "GreyBlue100",
            "GreyBlue200",
            "GreyBlue300",
            "GreyBlue400",
            "GreyBlue500",
            "GreyBlue600",
            "GreyBlue700",
            "GreyBlue800",
            "GreyBlue900",
            "GreyBlue950",
            "Beige25",
            "Beige50",
            "Beige100",
            "Beige200",
            "Beige300",
            "Beige400",
            "Beige500",
            "Beige600",
            "Beige700",
            "Beige800",
            "Beige900",
            "Beige950",
            "Blue50",
            "Blue100",
            "Blue200",
            "Blue300",
            "Blue400",
            "Blue500",
            "Blue600",
            "Blue700",
        };

        public static void Ekle(ResourceDictionary sozluk)
        {
            foreach (var ad in RenkAdlari)
            {
                var renkAnahtari = ad + "Color";
                // For example, "Blue500" registers the key "Blue500Brush", whose factory looks up
                // "Blue500Color".
                sozluk.AddDeferred(ad + "Brush", _ => FircaOlustur(sozluk, renkAnahtari));
            }
        }

        private static SolidColorBrush FircaOlustur(ResourceDictionary sozluk, string renkAnahtari)
        {
            object? renk = null;
            var bulundu = sozluk.TryGetResource(renkAnahtari, null, out renk);
            // The dictionary's own lookup comes first; application-wide resources are only a
            // fallback, and only when an application exists.
            if (!bulundu && Application.Current != null)
                bulundu = Application.Current.TryGetResource(renkAnahtari, null, out renk);

            // A missing colour fails loudly when the brush is first resolved, not at registration.
            if (!bulundu)
                throw new KeyNotFoundException($"Static resource '{renkAnahtari}' not found.");

            var firca = new SolidColorBrush();
            // A found value that is not a Color leaves the new brush with its default colour.
            if (renk is Color c)
                firca.Color = c;
            return firca;
        }
    }
}
