/*
 * Each Build_N turns one theme key into its value when called with the service provider of the
 * lookup that asked for it. Nearly all of them are one-line calls into a few helpers:
 * CreateFontFamily for fonts, CreateBrush or a per-colour builder for palette brushes,
 * CreateBrushWithOpacity for role brushes, CreateGradientBrush for the two gradients and CreatePen
 * for the selected cell border. Colour keys are resolved at call time through the given provider,
 * so every colour they name must be reachable from where that lookup starts. Some keys point at
 * entries outside the numbered palette, such as VeryLightBlue and the hand halo colours.
 */
using System;
using Avalonia;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;

namespace CompiledAvaloniaXaml
{
    public partial class AppStyles
    {
        /// <summary>
        /// The deferred entries of Styles/Theme.axaml (AppStyles.PopulateTheme), built the first time their key is
        /// looked up. A palette brush takes its colour from the "&lt;name&gt;Color" entry beside
        /// it (the 33 builders in XamlClosure_11.PaletteBrushes.cs are part of this class); the role
        /// brushes take a palette colour; the font entries name the app's font families.
        /// </summary>
        private partial class XamlClosure_11
        {
            // Regular
            public static object Build_1(IServiceProvider serviceProvider) => CreateFontFamily("Nunito");
            // Fa
            public static object Build_2(IServiceProvider serviceProvider) => CreateFontFamily("Font Awesome 6 Pro");
            // FaLight
            public static object Build_3(IServiceProvider serviceProvider) => CreateFontFamily("Font Awesome 6 Pro Light");
            // FaSolid
            public static object Build_4(IServiceProvider serviceProvider) => CreateFontFamily("Font Awesome 6 Pro Solid");
            // FaBrands
            public static object Build_5(IServiceProvider serviceProvider) => CreateFontFamily("Font Awesome 6 Brands");
            // Neutral50
            public static object Build_6(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Neutral50Color");
            // Neutral100
            public static object Build_7(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Neutral100Color");
            // Neutral150
            public static object Build_8(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Neutral150Color");
            // Neutral200
            public static object Build_9(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Neutral200Color");
            // Neutral300
            public static object Build_10(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Neutral300Color");
            // Neutral400
            public static object Build_11(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Neutral400Color");
            // Neutral500
            public static object Build_12(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Neutral500Color");
            // Neutral600
            public static object Build_13(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Neutral600Color");
            // Neutral700
            public static object Build_14(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Neutral700Color");
            // Neutral800
            public static object Build_15(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Neutral800Color");
            // Neutral900
            public static object Build_16(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Neutral900Color");
            // Neutral950
            public static object Build_17(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Neutral950Color");
            // Raven50
            public static object Build_18(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Raven50Color");
            // Raven100
            public static object Build_19(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Raven100Color");
            // Raven150
            public static object Build_20(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Raven150Color");
            // Raven200
            public static object Build_21(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Raven200Color");
            // Raven250
            public static object Build_22(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Raven250Color");
            // Raven300
            public static object Build_23(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Raven300Color");
            // Raven400
            public static object Build_24(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Raven400Color");
            // Raven500
            public static object Build_25(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Raven500Color");
            // Raven600
            public static object Build_26(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Raven600Color");
            // Raven700
            public static object Build_27(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Raven700Color");
            // Raven800
            public static object Build_28(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Raven800Color");
            // Raven900
            public static object Build_29(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Raven900Color");
            // Raven950
            public static object Build_30(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Raven950Color");
            // GreyBlue50
            public static object Build_31(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "GreyBlue50Color");
            // GreyBlue100
            public static object Build_32(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "GreyBlue100Color");
            // GreyBlue200
            public static object Build_33(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "GreyBlue200Color");
            // GreyBlue300
            public static object Build_34(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "GreyBlue300Color");
            // GreyBlue400
            public static object Build_35(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "GreyBlue400Color");
            // GreyBlue500
            public static object Build_36(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "GreyBlue500Color");
            // GreyBlue600
            public static object Build_37(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "GreyBlue600Color");
            // GreyBlue700
            public static object Build_38(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "GreyBlue700Color");
            // GreyBlue800
            public static object Build_39(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "GreyBlue800Color");
            // GreyBlue900
            public static object Build_40(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "GreyBlue900Color");
            // GreyBlue950
            public static object Build_41(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "GreyBlue950Color");
            // Beige25
            public static object Build_42(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Beige25Color");
            // Beige50
            public static object Build_43(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Beige50Color");
            // Beige100
            public static object Build_44(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Beige100Color");
            // Beige200
            public static object Build_45(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Beige200Color");
            // Beige300
            public static object Build_46(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Beige300Color");
            // Beige400
            public static object Build_47(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Beige400Color");
            // Beige500
            public static object Build_48(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Beige500Color");
            // Beige600
            public static object Build_49(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Beige600Color");
            // Beige700
            public static object Build_50(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Beige700Color");
            // Beige800
            public static object Build_51(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Beige800Color");
            // Beige900
            public static object Build_52(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Beige900Color");
            // Beige950
            public static object Build_53(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Beige950Color");
            // Blue50
            public static object Build_54(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Blue50Color");
            // Blue100
            public static object Build_55(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Blue100Color");
            // Blue200
            public static object Build_56(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Blue200Color");
            // Blue300
            public static object Build_57(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Blue300Color");
            // Blue400
            public static object Build_58(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Blue400Color");
            // Blue500
            public static object Build_59(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Blue500Color");
            // Blue600
            public static object Build_60(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Blue600Color");
            // Blue700
            public static object Build_61(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Blue700Color");
            // Blue800
            public static object Build_62(IServiceProvider serviceProvider) => BuildBlue800Brush(serviceProvider);
            // Blue900
            public static object Build_63(IServiceProvider serviceProvider) => BuildBlue900Brush(serviceProvider);
            // Blue950
            public static object Build_64(IServiceProvider serviceProvider) => BuildBlue950Brush(serviceProvider);
            // Orange50
            public static object Build_65(IServiceProvider serviceProvider) => BuildOrange50Brush(serviceProvider);
            // Orange100
            public static object Build_66(IServiceProvider serviceProvider) => BuildOrange100Brush(serviceProvider);
            // Orange200
            public static object Build_67(IServiceProvider serviceProvider) => BuildOrange200Brush(serviceProvider);
            // Orange300
            public static object Build_68(IServiceProvider serviceProvider) => BuildOrange300Brush(serviceProvider);
            // Orange400
            public static object Build_69(IServiceProvider serviceProvider) => BuildOrange400Brush(serviceProvider);
            // Orange500
            public static object Build_70(IServiceProvider serviceProvider) => BuildOrange500Brush(serviceProvider);
            // Orange600
            public static object Build_71(IServiceProvider serviceProvider) => BuildOrange600Brush(serviceProvider);
            // Orange700
            public static object Build_72(IServiceProvider serviceProvider) => BuildOrange700Brush(serviceProvider);
            // Orange800
            public static object Build_73(IServiceProvider serviceProvider) => BuildOrange800Brush(serviceProvider);
            // Orange900
            public static object Build_74(IServiceProvider serviceProvider) => BuildOrange900Brush(serviceProvider);
            // Orange950
            public static object Build_75(IServiceProvider serviceProvider) => BuildOrange950Brush(serviceProvider);
            // Green50
            public static object Build_76(IServiceProvider serviceProvider) => BuildGreen50Brush(serviceProvider);
            // Green100
            public static object Build_77(IServiceProvider serviceProvider) => BuildGreen100Brush(serviceProvider);
            // Green200
            public static object Build_78(IServiceProvider serviceProvider) => BuildGreen200Brush(serviceProvider);
            // Green300
            public static object Build_79(IServiceProvider serviceProvider) => BuildGreen300Brush(serviceProvider);
            // Green400
            public static object Build_80(IServiceProvider serviceProvider) => BuildGreen400Brush(serviceProvider);
            // Green500
            public static object Build_81(IServiceProvider serviceProvider) => BuildGreen500Brush(serviceProvider);
            // Green600
            public static object Build_82(IServiceProvider serviceProvider) => BuildGreen600Brush(serviceProvider);
            // Green700
            public static object Build_83(IServiceProvider serviceProvider) => BuildGreen700Brush(serviceProvider);
            // Green800
            public static object Build_84(IServiceProvider serviceProvider) => BuildGreen800Brush(serviceProvider);
            // Green900
            public static object Build_85(IServiceProvider serviceProvider) => BuildGreen900Brush(serviceProvider);
            // Green950
            public static object Build_86(IServiceProvider serviceProvider) => BuildGreen950Brush(serviceProvider);
            // Red50
            public static object Build_87(IServiceProvider serviceProvider) => BuildRed50Brush(serviceProvider);
            // Red100
            public static object Build_88(IServiceProvider serviceProvider) => BuildRed100Brush(serviceProvider);
            // Red200
            public static object Build_89(IServiceProvider serviceProvider) => BuildRed200Brush(serviceProvider);
            // Red300
            public static object Build_90(IServiceProvider serviceProvider) => BuildRed300Brush(serviceProvider);
            // Red400
            public static object Build_91(IServiceProvider serviceProvider) => BuildRed400Brush(serviceProvider);
            // Red500
            public static object Build_92(IServiceProvider serviceProvider) => BuildRed500Brush(serviceProvider);
            // Red600
            public static object Build_93(IServiceProvider serviceProvider) => BuildRed600Brush(serviceProvider);
            // Red700
            public static object Build_94(IServiceProvider serviceProvider) => BuildRed700Brush(serviceProvider);
            // Red800
            public static object Build_95(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Red800Color");
            // Red900
            public static object Build_96(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Red900Color");
            // Red950
            public static object Build_97(IServiceProvider serviceProvider) => CreateBrush(serviceProvider, "Red950Color");
            // VerticalLightBlueGradient
            public static object Build_98(IServiceProvider serviceProvider) => CreateGradientBrush(serviceProvider, 0, 0, 0, 1, "VeryLightBlue", "Blue100Color");
            // GreyBlueGradient
            public static object Build_99(IServiceProvider serviceProvider) => CreateGradientBrush(serviceProvider, 0, 0, 1, 1, "GreyBlue600Color", "GreyBlue800Color");
            // Accent50
            public static object Build_100(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Blue50Color");
            // Accent100
            public static object Build_101(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Blue100Color");
            // Accent200
            public static object Build_102(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Blue200Color");
            // Accent300
            public static object Build_103(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Blue300Color");
            // ControlBackgroundPointerover
            public static object Build_104(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral100Color");
            // ControlBorderBrushPointerover
            public static object Build_105(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral300Color");
            // ControlForegroundPointerover
            public static object Build_106(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven900Color");
            // Accent
            public static object Build_107(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Blue600Color");
            // AccentPointerover
            public static object Build_108(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Blue700Color");
            // AccentSemiTransparent
            public static object Build_109(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Blue600Color", 0.25);
            // ControlForeground
            public static object Build_110(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven900Color");
            // ControlForegroundLight
            public static object Build_111(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven600Color");
            // ControlForegroundLighter
            public static object Build_112(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven400Color");
            // WatermarkForeground
            public static object Build_113(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven400Color");
            // ControlBorderBrush
            public static object Build_114(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral200Color");
            // ControlItemPointerover
            public static object Build_115(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral100Color");
            // ControlItemSelected
            public static object Build_116(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Blue100Color");
            // BlueSelectionBrush
            public static object Build_117(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Blue200Color");
            // SystemControlErrorTextForegroundBrush
            public static object Build_118(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Red600Color");
            // ErrorBrush
            public static object Build_119(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Red600Color");
            // ItemBackgroundPointerover
            public static object Build_120(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral100Color");
            // ItemBackgroundSelected
            public static object Build_121(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Blue100Color");
            // ItemBorderBrush
            public static object Build_122(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral150Color");
            // ItemCheckBoxPointerover
            public static object Build_123(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral200Color");
            // FreeBadgeBrush
            public static object Build_124(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Green500Color");
            // TitleBarBackground
            public static object Build_125(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral100Color");
            // TitleBarBackgroundPointerover
            public static object Build_126(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral200Color");
            // TitleBarBackgroundSelected
            public static object Build_127(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral50Color");
            // HomeMenuBackground
            public static object Build_128(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven900Color");
            // HomeMenuPointeroverBackground
            public static object Build_129(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven800Color");
            // HomeMenuSelectedBackground
            public static object Build_130(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven700Color");
            // HomeMenuForeground
            public static object Build_131(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven300Color");
            // HomeMenuPointeroverForeground
            public static object Build_132(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven100Color");
            // HomeMenuSelectedForeground
            public static object Build_133(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven50Color");
            // PlusButtonForeground
            public static object Build_134(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven600Color");
            // PlusButtonPointeroverForeground
            public static object Build_135(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven900Color");
            // SideMenuBorderBrush
            public static object Build_136(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral200Color");
            // SideMenuBackground
            public static object Build_137(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral50Color");
            // SideMenuBackgroundPointerover
            public static object Build_138(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral150Color");
            // SideMenuBackgroundSelected
            public static object Build_139(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "GreyBlue600Color");
            // SideMenuForeground
            public static object Build_140(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven800Color");
            // SideMenuForegroundLight
            public static object Build_141(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven500Color");
            // SideMenuHeaderForeground
            public static object Build_142(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven500Color");
            // SideMenuAccent
            public static object Build_143(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Blue600Color");
            // pseudoWhite
            public static object Build_144(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral50Color");
            // ToolbarForeground
            public static object Build_145(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven900Color");
            // ToolbarSecondaryForeground
            public static object Build_146(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven500Color");
            // ToolbarBackgroundPointerover
            public static object Build_147(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral150Color");
            // EditorSideMenuContentBackground
            public static object Build_148(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral50Color");
            // EditorSideMenuItemsBackground
            public static object Build_149(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral100Color");
            // EditorSideMenuBorderBrush
            public static object Build_150(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral200Color");
            // ChordChartAltBackground
            public static object Build_151(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Beige50Color");
            // ChordChartBorderBrush
            public static object Build_152(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Beige200Color");
            // HandpanColorBrush
            public static object Build_153(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Beige500Color");
            // LeftHandBrush
            public static object Build_154(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "LeftHandHalo", 1, opaque: true);
            // LeftHandLightBrush
            public static object Build_155(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "LeftHandHalo", 0.35, opaque: true);
            // RightHandBrush
            public static object Build_156(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "RightHandHalo", 1, opaque: true);
            // RightHandLightBrush
            public static object Build_157(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "RightHandHalo", 0.35, opaque: true);
            // CursorBrush
            public static object Build_158(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Blue600Color");
            // TablatureSelectionBrush
            public static object Build_159(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Blue600Color", 0.2);
            // SelectedCellBorderPen
            public static object Build_160(IServiceProvider serviceProvider) => CreatePen(serviceProvider, "Blue500Color", 2);
            // NoteBackgroundOrange
            public static object Build_161(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Orange300Color");
            // NoteBackgroundBlue
            public static object Build_162(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Blue300Color");
            // NoteBackgroundGreen
            public static object Build_163(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Green300Color");
            // NoteBackgroundRed
            public static object Build_164(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Red300Color");
            // NoteBackgroundGrey
            public static object Build_165(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral300Color");
            // NoteBackgroundLightOrange
            public static object Build_166(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Orange100Color");
            // NoteBackgroundLightBlue
            public static object Build_167(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Blue100Color");
            // NoteBackgroundLightGreen
            public static object Build_168(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Green100Color");
            // NoteBackgroundLightRed
            public static object Build_169(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Red100Color");
            // NoteBackgroundLightGrey
            public static object Build_170(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral150Color");
            // NoteForegroundOrange
            public static object Build_171(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Orange700Color");
            // NoteForegroundBlue
            public static object Build_172(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Blue700Color");
            // NoteForegroundGreen
            public static object Build_173(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Green700Color");
            // NoteForegroundRed
            public static object Build_174(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Red700Color");
            // NoteForegroundGrey
            public static object Build_175(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven700Color");
            // MenuFlyoutItemBackgroundPointerOver
            public static object Build_176(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral100Color");
            // MenuFlyoutItemBackgroundPressed
            public static object Build_177(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral150Color");
            // MenuFlyoutItemForegroundPointerOver
            public static object Build_178(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven900Color");
            // MenuFlyoutItemForegroundPressed
            public static object Build_179(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven900Color");
            // MenuFlyoutItemKeyboardAcceleratorTextForegroundPointerOver
            public static object Build_180(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven400Color");
            // MenuFlyoutItemKeyboardAcceleratorTextForegroundPressed
            public static object Build_181(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven400Color");
            // MenuFlyoutSubItemChevron
            public static object Build_182(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven900Color");
            // MenuFlyoutSubItemChevronPointerOver
            public static object Build_183(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven900Color");
            // MenuFlyoutSubItemChevronPressed
            public static object Build_184(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven900Color");
            // MenuFlyoutSubItemChevronSubMenuOpened
            public static object Build_185(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven900Color");
            // MenuFlyoutPresenterBackground
            public static object Build_186(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral50Color");
            // MenuFlyoutPresenterBorderBrush
            public static object Build_187(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Neutral200Color");
            // MenuFlyoutItemForegroundDisabled
            public static object Build_188(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven300Color");
            // MenuFlyoutItemKeyboardAcceleratorTextForegroundDisabled
            public static object Build_189(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven300Color");
            // MenuFlyoutSubItemChevronDisabled
            public static object Build_190(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "Raven300Color");
            // VeryLightBlueBrush
            public static object Build_191(IServiceProvider serviceProvider) => CreateBrushWithOpacity(serviceProvider, "VeryLightBlue");

            // The font files are not shipped with the sources: each family names its file in the
            // app's assets and falls back to the default font when that file is absent.
            private static FontFamily CreateFontFamily(string familyName)
                => new FontFamily($"avares://Notepan/Assets/Fonts#{familyName}, $Default");

            // A brush of the colour stored under colorKey, at the given opacity; opaque drops the
            // colour's own alpha (the hand halos are translucent forms of the hand colours).
            private static SolidColorBrush CreateBrushWithOpacity(IServiceProvider serviceProvider, string colorKey, double opacity = 1, bool opaque = false)
            {
                // Whatever CreateBrush returns for the key is changed in place here. Its Color may
                // be replaced and its Opacity is always assigned, so a caller that passes no
                // opacity gets Opacity 1 even if the brush held another value.
                var brush = CreateBrush(serviceProvider, colorKey);
                // Color.FromRgb rebuilds the colour with alpha 255 and the same R, G and B, so
                // only Opacity sets the transparency. If the stored colour has alpha 128 and
                // opacity is 0.35, the brush covers at 0.35 instead of about 0.5 × 0.35 = 0.175;
                // with opacity 1, as for LeftHandBrush and RightHandBrush, it is fully solid.
                if (opaque)
                    brush.Color = Color.FromRgb(brush.Color.R, brush.Color.G, brush.Color.B);
                // Opacity multiplies with the colour's own alpha when drawing. If Blue600Color is
                // opaque, AccentSemiTransparent (0.25) and TablatureSelectionBrush (0.2) show that
                // hue at a quarter and a fifth of its strength.
                brush.Opacity = opacity;
                // The return type is SolidColorBrush, so CreateBrush has to yield one; the Build_N
                // callers widen it to object.
                return brush;
            }

            /// <summary>
            /// The pen takes the brush of the colour under colorKey and a stroke width of
            /// thickness; SelectedCellBorderPen uses Blue500Color at 2. Every other pen setting,
            /// such as dash style and line cap, keeps the constructor's defaults.
            /// </summary>
            private static Pen CreatePen(IServiceProvider serviceProvider, string colorKey, double thickness)
                => new Pen(CreateBrush(serviceProvider, colorKey), thickness);

            /// <summary>
            /// Start and end points are fractions of the filled area's bounds, so the gradient
            /// scales with the control. (0,0)→(0,1) runs from the top edge to the bottom edge, and
            /// (0,0)→(1,1) runs from the top-left corner to the bottom-right. On a 100×40 area the
            /// diagonal runs from (0,0) to (100,40).
            /// </summary>
            private static LinearGradientBrush CreateGradientBrush(IServiceProvider serviceProvider, double startX, double startY, double endX, double endY, string fromColorKey, string toColorKey)
            {
                // No spread method is set, so the default Pad holds the end colours beyond the two
                // points.
                var brush = new LinearGradientBrush
                {
                    StartPoint = new RelativePoint(startX, startY, RelativeUnit.Relative),
                    EndPoint = new RelativePoint(endX, endY, RelativeUnit.Relative),
                };
                // Each colour key is looked up through the given provider and unboxed as Color. An
                // entry that is not a Color fails the cast with InvalidCastException, and a null
                // result fails the unboxing with NullReferenceException. Offset 0 puts this colour
                // at StartPoint.
                brush.GradientStops.Add(new GradientStop((Color)new StaticResourceExtension(fromColorKey).ProvideValue(serviceProvider)!, 0));
                // Offset 1 puts the second colour at EndPoint, and colours in between are
                // interpolated. Halfway down VerticalLightBlueGradient, the colour is midway
                // between VeryLightBlue and Blue100Color.
                brush.GradientStops.Add(new GradientStop((Color)new StaticResourceExtension(toColorKey).ProvideValue(serviceProvider)!, 1));
                return brush;
            }
        }
    }
}
