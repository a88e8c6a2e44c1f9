/*
 * Handpan sort orders: by name A to Z, or by creation date.
 */
namespace Renroza.ViewModels;

public enum HandpanSortOption { Name_AZ, CreatedAt }
