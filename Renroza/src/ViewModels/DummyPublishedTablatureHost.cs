/*
 * Stands in as an IPublishedTablatureHost where no real host exists. Every command except
 * LikeTablatureCommand does nothing. OpenAndTransposeAsync completes at once.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.ViewModels;

namespace Renroza.ViewModels
{
    public class DummyPublishedTablatureHost : IPublishedTablatureHost
    {
        public ICommand UpdateTablatureCommand { get; set; } = new DummyCommand();
        public ICommand LikeTablatureCommand { get; set; }
        public ICommand UnpublishTablatureCommand { get; set; } = new DummyCommand();
        public ICommand OpenTablatureCommand { get; set; } = new DummyCommand();
        public ICommand DownloadTablatureCommand { get; set; } = new DummyCommand();
        public ICommand AuthorClickedCommand { get; set; } = new DummyCommand();
        public ICommand ArtistClickedCommand { get; set; } = new DummyCommand();

        public DummyPublishedTablatureHost()
        {
            // The like command only acts when its parameter is a PublishedTablatureViewModel, and
            // then it only changes that item's local like count and flag; any other parameter is
            // ignored.
            LikeTablatureCommand = new RelayCommand(parameter =>
            {
                if (parameter is PublishedTablatureViewModel tablature)
                    tablature.ToggleLike();
            });
        }
        public Task OpenAndTransposeAsync(PublishedTablatureViewModel tablature, TranspositionPreviewItem handpan)
        {
            return Task.CompletedTask;
        }
    }
}
