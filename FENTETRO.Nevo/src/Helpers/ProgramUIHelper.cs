/*
 * Creates program images for the guide UI as LoadableTextures that show a theme texture or a given
 * default texture until an image URL, when one is given, is loaded. It also formats an airing's
 * day and time span. DownloadImage wraps such a texture in a render Image, but only for URLs
 * starting with http.
 */
using System;
using System.Text;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.EPG;
using FENTETRO.Services;
using FENTETRO.Services.EPG.Model;

namespace FENTETRO.Nevo.Helpers
{
  internal static class ProgramUIHelper
  {
    public static Image DownloadImage(string imageUrl, Texture defaultIcon)
    {
      Image image = null;
      // Returns null for an empty URL or one not starting with http (https also matches); the
      // texture is not scaled to fit.
      if (!string.IsNullOrEmpty(imageUrl) && imageUrl.StartsWith("http"))
          image = new com.fentetro.nevo.render.Image((Texture)GetProgramImage(imageUrl, defaultIcon, false));

      return image;
    }

    public static LoadableTexture GetProgramImage(GuideResources resources, NevoTheme theme, TvProgram prg)
    {
      // The theme's TV icon is the texture shown here for every program; a non-empty ImageURL is
      // then set for loading.
      LoadableTexture image = new LoadableTexture(theme[NevoTheme.Setup.showicontv]);

      if (prg != null)
      {
        switch (prg.ProgramCategory)
        {
          case ProgramCategory.Movie:
            _ = theme[NevoTheme.Setup.showiconmovie];
            break;
          case ProgramCategory.Sports:
            _ = theme[NevoTheme.Setup.showiconsports];
            break;
          case ProgramCategory.News:
            _ = theme[NevoTheme.Setup.showiconnews];
            break;
          default:
            _ = theme[NevoTheme.Setup.showicontv];
            break;
        }

        if (!string.IsNullOrEmpty(prg.ImageURL))
          image.SetResourceUrl(prg.ImageURL);
      }

      return image;
    }

    public static LoadableTexture GetProgramImage(NevoTheme theme, string imageUrl, bool scaleToFit)
    {
      // The theme's movie icon is the fallback texture.
      return GetProgramImage(imageUrl, theme[NevoTheme.Setup.showiconmovie], scaleToFit);
    }

    public static LoadableTexture GetProgramImage(string imageUrl, Texture defaultTexture, bool scaleToFit)
    {
      LoadableTexture image = new LoadableTexture(defaultTexture);
      image.ScaleToFit = scaleToFit;

      // Without a URL the texture keeps showing the default.
      if (!string.IsNullOrEmpty(imageUrl))
        image.SetResourceUrl(imageUrl);

      return image;
    }

    public static string GetTimeRangeString(TvAiring airing)
    {
      StringBuilder sb = new StringBuilder();
      // Enum names are English, so the day is always a three-letter English abbreviation such as
      // Mon.
      sb.Append(airing.AiringTime.DayOfWeek.ToString().Substring(0, 3));
      sb.Append(" ");

      // E.g. Monday 9:00 to 10:30 becomes "Mon 9:00 AM - 10:30 AM" with 12-hour time in an English
      // culture, or "Mon 09:00 - 10:30" otherwise; only the start day is shown, even when the end
      // falls past midnight.
      if (NevoResourceManager.Use12Hours)
        sb.Append(airing.AiringTime.ToString("h:mm tt"));
      else
        sb.Append(airing.AiringTime.ToString("HH:mm"));

      sb.Append(" - ");

      if (NevoResourceManager.Use12Hours)
        sb.Append(airing.AiringEndTime.ToString("h:mm tt"));
      else
        sb.Append(airing.AiringEndTime.ToString("HH:mm"));

      return sb.ToString();
    }
  }
}
