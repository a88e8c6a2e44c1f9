/*
 * Validates a tablature publish form by collecting every error instead of stopping at the first,
 * so all faulty fields can be marked at once. Each required text field is checked for presence
 * and, only when present, for length, so one field yields at most one error. A null form yields
 * MetadataRequired alone, and an empty list means the form passes.
 */
using Renroza.Core.TabLibrary;

namespace Renroza.Core
{
    /// <summary>
    /// Checks a publish form. The client shows the errors on the form; the online service answers
    /// 400 with the same list.
    /// </summary>
    public static class TablatureUploadValidator
    {
        /// <summary>
        /// Limits are compared with string.Length, so they count UTF-16 chars: a 129-char title
        /// fails, a 128-char one passes.
        /// </summary>
        public const int TitleMaxLength = 128;
        public const int ArtistMaxLength = 128;
        public const int ScaleMaxLength = 256;
        public const int ScaleFilterMaxLength = 128;
        public const int CommentMaxLength = 2000;
        public const int MaxCategories = 5;

        /// <summary>
        /// Only administrators file a tablature under a scale filter, so it is required from them
        /// alone.
        /// </summary>
        public static List<TablatureUploadError> GetErrors(TablatureUploadForm? form, bool isAdmin)
        {
            var errors = new List<TablatureUploadError>();
            if (form == null)
            {
                errors.Add(TablatureUploadError.MetadataRequired);
                return errors;
            }

            if (string.IsNullOrWhiteSpace(form.Title))
                errors.Add(TablatureUploadError.TitleRequired);
            else if (form.Title.Length > TitleMaxLength)
                errors.Add(TablatureUploadError.TitleMaxLength);

            if (string.IsNullOrWhiteSpace(form.Artist))
                errors.Add(TablatureUploadError.ArtistRequired);
            else if (form.Artist.Length > ArtistMaxLength)
                errors.Add(TablatureUploadError.ArtistMaxLength);

            if (string.IsNullOrWhiteSpace(form.Scale))
                errors.Add(TablatureUploadError.ScaleRequired);
            else if (form.Scale.Length > ScaleMaxLength)
                errors.Add(TablatureUploadError.ScaleMaxLength);

            // For an administrator a blank scale filter gives only the required error; a non-blank
            // one, or any value from a non-administrator, falls through to the length check.
            if (isAdmin && string.IsNullOrWhiteSpace(form.ScaleFilter))
                errors.Add(TablatureUploadError.ScaleFilterRequired);
            else if (form.ScaleFilter?.Length > ScaleFilterMaxLength)
                errors.Add(TablatureUploadError.ScaleFilterMaxLength);

            // An integer cast to the enum that matches no named member fails here.
            if (!Enum.IsDefined(form.Difficulty))
                errors.Add(TablatureUploadError.DifficultyRequired);

            // A null comment passes: a null length compared with the limit is false.
            if (form.Comment?.Length > CommentMaxLength)
                errors.Add(TablatureUploadError.CommentMaxLength);

            // Counts Tags against MaxCategories: six tags fail, five pass, and null passes.
            if (form.Tags?.Count > MaxCategories)
                errors.Add(TablatureUploadError.MaxCategories);

            return errors;
        }
    }
}
