namespace FENTETRO.Services
{
    // Enum for the category list
    public enum ProgramCategory : int
    {
        /// <summary>
        /// None is zero and is therefore the default value; the order of members fixes every later
        /// value.
        /// </summary>
        None,
        News,
        Sports,
        Movies,
        ChildrenFamily,
        Lifestyle,
        Music,
        Other,
        Adult,
        AllShows,
        MyShows,

        // Other spellings used by the guide views.
        Movie = Movies,
        MOVIES = Movies,
        NEWS = News,
        SPORTS = Sports,
        ALLSHOWS = AllShows,
        USER = MyShows
    }
}
