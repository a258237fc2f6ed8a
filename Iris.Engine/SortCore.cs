/*
 * Relays notifications about a sorting workflow to subscribers through events: loading a data
 * source, staging duels between two images, blaming or activating an image, reporting list updates
 * and running a five-star update pass. Each public method raises one matching event with its
 * arguments unchanged, inside a try/catch that hands any exception to RaiseException with a text
 * label. Every event starts with an empty handler, so raising it never meets a null delegate.
 * Callers drive the order of Begin, progress and End calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ModEngine;

namespace Iris.Engine
{
    public class SortCore : Core
    {
        /// <summary>
        /// Carries the two images on display and a progress value; the code gives that int no
        /// range.
        /// </summary>
        public delegate void DuelProgressionHandler(ImageSort imageA, ImageSort imageB, int progression);
        public delegate void FileInfoArgHandler(FileInfo arg1);
        public delegate void ImageSortArg2Handler(ImageSort gagnant, ImageSort perdant);
        public delegate void ImageSortArgHandler(ImageSort arg1);
        /// <summary>
        /// Progress callbacks pair the current item with its position and the total count; whether
        /// index starts at zero is left to the caller.
        /// </summary>
        public delegate void ImageSortProgressionArgsHandler(ImageSort arg1, int index, int total);
        public delegate void ListOfImageSortArgHandler(List<ImageSort> list);
        public delegate void StringProgressionArgsHandler(string message, int index, int total);

        /// <summary>
        /// The empty lambda keeps the invocation list non-empty, so BeginLoadDataSource can call
        /// the event directly without a null check; removing every real handler still leaves this
        /// one.
        /// </summary>
        public event StringArgHandler BeginLoadDataSourceEvent
            = (path) => { };
        public event ImageSortProgressionArgsHandler WaitLoadDataSourceEvent
            = (image, index, total) => { };
        public event ImageSortArgHandler LoadDataSourceEvent
            = (image) => { };
        public event FileInfoArgHandler LoadDataSourceFailedEvent
            = (file) => { };
        public event NoArgsHandler EndLoadDataSourceEvent
            = () => { };

        public event NoArgsHandler BeginLoadDuelEvent
            = () => { };
        public event DuelProgressionHandler LoadDuelEvent
            = (imageA, imageB, progression) => { };
        public event NoArgsHandler LoadDuelAucuneImageEvent
            = () => { };
        public event NoArgsHandler LoadDuelPlusDeDuelEvent
            = () => { };
        /// <summary>
        /// Both duel-end events share one delegate type, so subscribers get the pair either way;
        /// the EndLoadDuelNull handler names them a and b, with no winner or loser role.
        /// </summary>
        public event ImageSortArg2Handler EndLoadDuelEvent
            = (gagnant, perdant) => { };
        public event ImageSortArg2Handler EndLoadDuelNullEvent
            = (a, b) => { };

        public event ImageSortArgHandler BlameImageEvent
            = (image) => { };
        public event ImageSortArgHandler ActivateImageEvent
            = (image) => { };

        public event ListOfImageSortArgHandler ImagesUpdatedEvent
            = (list) => { };

        public event ListOfImageSortArgHandler BeginUpdateFiveStarEvent
            = (images) => { };
        public event StringProgressionArgsHandler UpdateFiveStarEvent
            = (message, index, total) => { };
        public event StringArgHandler UpdateFiveStarFailedEvent
            = (s) => { };
        public event NoArgsHandler EndUpdateFiveStarEvent
            = () => { };

        public event NoArgsHandler ExceptionSystemBusyEvent
            = () => { };

        /// <summary>
        /// Raises BeginLoadDataSourceEvent with the path as given; null or empty paths pass
        /// straight through, as nothing here checks them.
        /// </summary>
        public void BeginLoadDataSource(string path)
        {
            try 
            {
                // Handlers run in subscription order; if one throws, the handlers after it are not
                // called for this raise.
                BeginLoadDataSourceEvent(path);
            } 
            catch(Exception ex) 
            { 
                // The catch stops the exception here and hands it, with the label
                // "BeginLoadDataSource", to RaiseException, inherited from Core.
                RaiseException(ex, "BeginLoadDataSource"); 
            }
        }
        public void WaitLoadDataSource(ImageSort image, int index, int total)
        {
            try 
            {
                WaitLoadDataSourceEvent(image, index, total);
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "WaitLoadDataSource"); 
            }
        }
        public void LoadDataSource(ImageSort image)
        {
            try 
            {
                LoadDataSourceEvent(image);
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "LoadDataSource"); 
            }
        }
        public void LoadDataSourceFailed(FileInfo file)
        {
            try 
            {
                LoadDataSourceFailedEvent(file);
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "LoadDataSourceFailed"); 
            }
        }
        public void EndLoadDataSource()
        {
            try 
            {
                EndLoadDataSourceEvent();
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "EndLoadDataSource"); 
            }
        }

        public void BeginLoadDuel()
        {
            try 
            {
                BeginLoadDuelEvent();
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "BeginLoadDuel"); 
            }
        }
        /// <summary>
        /// Forwards the pair and progression as given; imageA and imageB may be null or the same
        /// entry, since nothing here compares them.
        /// </summary>
        public void LoadDuel(ImageSort imageA, ImageSort imageB, int progression)
        {
            try 
            {
                LoadDuelEvent(imageA, imageB, progression);
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "LoadDuel"); 
            }
        }
        public void LoadDuelAucuneImage()
        {
            try 
            {
                LoadDuelAucuneImageEvent();
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "LoadDuelAucuneImage"); 
            }
        }
        public void LoadDuelPlusDeDuel()
        {
            try 
            {
                LoadDuelPlusDeDuelEvent();
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "LoadDuelPlusDeDuel"); 
            }
        }
        /// <summary>
        /// Argument order matters: the first reaches subscribers as gagnant and the second as
        /// perdant.
        /// </summary>
        public void EndLoadDuel(ImageSort gagnant, ImageSort perdant)
        {
            try 
            {
                EndLoadDuelEvent(gagnant, perdant);
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "EndLoadDuel"); 
            }
        }
        /// <summary>
        /// Same shape as EndLoadDuel but raises a separate event, so subscribers can tell the two
        /// outcomes apart.
        /// </summary>
        public void EndLoadDuelNull(ImageSort imageA, ImageSort imageB)
        {
            try 
            {
                EndLoadDuelNullEvent(imageA, imageB);
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "EndLoadDuelNull"); 
            }
        }
        /// <summary>
        /// Passes the same ImageSort to subscribers; nothing here sets IsBlamed, so marking the
        /// entry is left to handlers.
        /// </summary>
        public void BlameImage(ImageSort image)
        {
            try 
            {
                BlameImageEvent(image);
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "BlameImageEvent"); 
            }
        }
        public void ActivateImage(ImageSort image)
        {
            try 
            {
                ActivateImageEvent(image);
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "ActivateImageEvent"); 
            }
        }
        /// <summary>
        /// Subscribers receive the caller's list object itself, so changes either side makes are
        /// visible to the other.
        /// </summary>
        public void ImagesUpdated(List<ImageSort> images)
        {
            try 
            {
                ImagesUpdatedEvent(images);
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "ImagesUpdated"); 
            }
        }
        public void BeginUpdateFiveStar(List<ImageSort> images)
        {
            try 
            {
                BeginUpdateFiveStarEvent(images);
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "BeginUpdateFiveStar"); 
            }
        }
        /// <summary>
        /// Backing field for singleton, null until the property is first read.
        /// </summary>
        private static SortCore _singleton;
        public static SortCore singleton
        {
            get
            {
                // Creates the instance on first read and returns the same one afterwards;
                // subscribers attached to it stay attached for every later caller.
                if (_singleton == null) _singleton = new SortCore();
                return _singleton;
            }
        }
        public void UpdateFiveStar(string message, int index, int total)
        {
            try 
            {
                UpdateFiveStarEvent(message, index, total);
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "UpdateFiveStar"); 
            }
        }
        /// <summary>
        /// Only the message travels with a failure; no index or total is given.
        /// </summary>
        public void UpdateFiveStarFailed(string message)
        {
            try 
            {
                UpdateFiveStarFailedEvent(message);
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "UpdateFiveStarFailedEvent"); 
            }
        }
        /// <summary>
        /// Closes the five-star pass; like every relay here, it raises regardless of whether
        /// BeginUpdateFiveStar was called first.
        /// </summary>
        public void EndUpdateFiveStar()
        {
            try 
            {
                EndUpdateFiveStarEvent();
            } 
            catch(Exception ex) 
            { 
                RaiseException(ex, "EndUpdateFiveStar"); 
            }
        }
    }
}
