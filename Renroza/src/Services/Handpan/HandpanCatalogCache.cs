using Renroza.Core.Handpans;

namespace Renroza.Services.Handpan;

/// <summary>
/// In-memory copy of what the catalogue service fetched: the list, the scales and each handpan
/// opened. A null answer means "not fetched yet".
/// </summary>
public class HandpanCatalogCache
{
    private readonly object _lock = new();
    private List<CatalogHandpanItem>? _items;
    private List<string>? _scales;
    private readonly Dictionary<Guid, CatalogHandpan> _handpans = new();

    public List<CatalogHandpanItem>? GetItems()
    {
        lock (_lock)
        {
            return _items?.ToList();
        }
    }

    public List<string>? GetScales()
    {
        lock (_lock)
        {
            return _scales?.ToList();
        }
    }

    public CatalogHandpan? Get(Guid handpanId)
    {
        lock (_lock)
        {
            return _handpans.GetValueOrDefault(handpanId);
        }
    }

    public void Cache(List<CatalogHandpanItem> items)
    {
        lock (_lock)
        {
            _items = items.ToList();
        }
    }

    public void Cache(List<string> scales)
    {
        lock (_lock)
        {
            _scales = scales.ToList();
        }
    }

    public void Cache(CatalogHandpan handpan)
    {
        lock (_lock)
        {
            _handpans[handpan.Id] = handpan;
        }
    }

    /// <summary>
    /// After an upload or update: the handpan, its list entry and its scale are brought up to date.
    /// </summary>
    public void UpdateCache(CatalogHandpan handpan)
    {
        lock (_lock)
        {
            _handpans[handpan.Id] = handpan;

            if (_items != null)
            {
                CatalogHandpanItem? item = _items.FirstOrDefault(i => i.Id == handpan.Id);
                if (item == null)
                {
                    _items.Add(new CatalogHandpanItem(handpan));
                }
                else
                {
                    item.UpdateValues(handpan);
                }
            }

            if (_scales != null && !string.IsNullOrEmpty(handpan.Scale) && !_scales.Contains(handpan.Scale))
            {
                _scales.Add(handpan.Scale);
            }
        }
    }

    public void DeleteFromCache(Guid handpanId)
    {
        lock (_lock)
        {
            _handpans.Remove(handpanId);
            _items?.RemoveAll(i => i.Id == handpanId);
        }
    }
}
