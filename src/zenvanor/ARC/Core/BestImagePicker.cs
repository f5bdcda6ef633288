/*
 * Collects camera frames of a tracked marker, one per call of Update, until five usable ones are
 * gathered, then keeps the sharpest for takeBest. Each call first records the marker's projected
 * corners so that frame-to-frame movement can be measured. It then rejects the frame for cooldown,
 * movement, missing tracking, a partly visible marker, a low camera pitch or a marker too small in
 * the frame. Accepted frames are cloned, scored with CalcSharpness and listed, and the fifth one
 * ends the stage and empties the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace zenvanor.ARC.Core
{
    public class BestImagePicker
    {
        public enum updResult
        {
            notTracking,
            OK,
            inComplete,
            wrongAngle,
            stageFINISHED,
            invalid_image,
            onCoolDown,
            tooFar,
            tooShaky,
            notEnoughTextures
        }

        /// <summary>
        /// Time the last frame was taken; calls within 100 ms of it return onCoolDown. It starts at
        /// construction, so the first calls are held off too.
        /// </summary>
        private DateTime _last_img_query;
        private List<ARawImage> _images;
        private ARawImage _bestImg;
        /// <summary>
        /// Static, so shared by every picker, and overwritten by the size of each frame fetched.
        /// </summary>
        private static int CamFrameW = 320, CamFrameH = 240;
        public BestImagePicker()
        {
            _last_img_query = DateTime.Now;
            _images = new List<ARawImage>();
            _bestImg = null;
        }

        private Vector2[] cornerCoords;
        private Vector2[] prevCornCoords;

        private Vector2[] getCornerCoords(ATrackableScript arg)
        {
            Vector2[] ret = new Vector2[4];
            // Each target corner is projected to a 1000 by 1000 frame and divided by 1000, giving
            // frame fractions.
            ret[0] = arg.Transl_World2Frame_slow(arg.Translate_TargetToWorld(0, 0), 1000, 1000) / 1000;
            ret[1] = arg.Transl_World2Frame_slow(arg.Translate_TargetToWorld(0, 1), 1000, 1000) / 1000;
            ret[2] = arg.Transl_World2Frame_slow(arg.Translate_TargetToWorld(1, 0), 1000, 1000) / 1000;
            ret[3] = arg.Transl_World2Frame_slow(arg.Translate_TargetToWorld(1, 1), 1000, 1000) / 1000;
            return ret;
        }
        //updates the prev corner cooridnates
        private void updTargetSpeed(ATrackableScript arg)
        {
            if (cornerCoords == null)
            {
                // The first call only fills cornerCoords, because speed needs two samples.
                cornerCoords = getCornerCoords(arg);
                return;
            }
            prevCornCoords = cornerCoords;
            cornerCoords = getCornerCoords(arg);
        }
        private float getTargetSpeed(ATrackableScript arg)
        {
            // Until two samples exist the speed is 100, far above the 0.4 limit in Update, so no
            // frame is taken before that.
            if (prevCornCoords == null || cornerCoords == null)
                return 100f;
            float ret = 0;
            ret += Vector2.Distance(prevCornCoords[0], cornerCoords[0]);
            ret += Vector2.Distance(prevCornCoords[1], cornerCoords[1]);
            ret += Vector2.Distance(prevCornCoords[2], cornerCoords[2]);
            ret += Vector2.Distance(prevCornCoords[3], cornerCoords[3]);

            // Sum of the four corner movements in frame fractions, times 100. The 0.4 limit allows
            // a combined move of 0.004 of the frame, about 1.3 pixels on a 320-wide frame.
            return (ret *= 100);
        }

        public updResult Update(ATrackableScript __scr, ProgressReporter __prog)
        {
            // Corners are sampled before any early return, so movement is tracked even during
            // cooldown.
            updTargetSpeed(__scr);
            if (DateTime.Now.Subtract(_last_img_query).TotalMilliseconds < 100)
                return updResult.onCoolDown;
            if (getTargetSpeed(__scr) > 0.4f)
                return updResult.tooShaky;
            __scr.SetUpCamera();

            _last_img_query = DateTime.Now;

            ARawImage img = __scr.GetCameraImage(__scr);
            if (img == null)
            {
                return updResult.notTracking;
            }

            if (img.isEmpty)
            {
                return updResult.notTracking;
            }

            CamFrameW = img.Width;
            CamFrameH = img.Height;

            if (!img.ContainsFullMarker())
            {
                return updResult.inComplete;
            }

            if (img.GetCameraPitch_Degrees() < 60f)
            {
                return updResult.wrongAngle;
            }

            Vector2 p0 = img.TransCoords.Translate(0, 0);
            Vector2 p1 = img.TransCoords.Translate(1, 0);
            Vector2 p2 = img.TransCoords.Translate(0, 1);

            float max = Mathf.Max(Vector2.Distance(p0, p1), Vector2.Distance(p0, p2));

            // The longer of the marker's two edges from its first corner must reach 0.75 of the
            // smaller frame side; on a 320 by 240 frame that is 180 pixels.
            if (max < 0.75f * Mathf.Min(CamFrameW, CamFrameH))
                return updResult.tooFar;

            // Cloning gives the stored frame its own pixel array.
            img = img.Clone();

            img.CalcSharpness(80, 80);
            _images.Add(img);
            // Progress is the number of stored frames over five.
            __prog.Report(_images.Count / 5f);

            if (_images.Count < 5)
            {
                return updResult.OK;
            }

            int idx_max = _images_GetMaxSharpnessIdx();

            _bestImg = _images[idx_max];
            __prog.Report(1f);
            _images.Clear();
            return updResult.stageFINISHED;
        }
        /// <summary>
        /// Index of the first image with the highest Sharpness; -1 when no image is above 0.
        /// </summary>
        private int _images_GetMaxSharpnessIdx()
        {
            float v = 0;
            int idx = -1;
            for (int i = 0; i < _images.Count; i++)
                if (_images[i].Sharpness > v)
                {
                    v = _images[i].Sharpness;
                    idx = i;
                }
            return idx;

        }
        /// <summary>
        /// Hands the picked image over once; later calls return null until another stage finishes.
        /// </summary>
        public ARawImage takeBest()
        {
            ARawImage ret = _bestImg;
            _bestImg = null;
            return ret;
        }
    }
}
