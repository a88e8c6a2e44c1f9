/*
 * Enumerates the six items of the side menu.
 */
namespace Renroza.ViewModels;

public enum ESideMenuItem { Sections, BundleManager, CourseManager, Design, Chords, OnlineTabDetails }
