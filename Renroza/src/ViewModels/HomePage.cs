/*
 * Names the six pages of the home area, from Home to UserAccount.
 */
namespace Renroza.ViewModels;

public enum HomePage { Home, MyTabs, Handpans, Explore, Courses, UserAccount }
