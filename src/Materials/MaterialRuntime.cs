/*
 * Keeps one shared palette texture of 1024 by 1024 point-filtered texels, published to all shaders
 * as a global, in which each swatch owns a strip of 10 texels on a single row. Swatches are taken
 * from a pool, given the lowest free id and queued for upload. A deferred routine then writes
 * every queued swatch into the texture and applies it once, so many edits in a frame cost a single
 * upload. The runtime is built on first access to instance, and the static helpers route through
 * it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using BeauRoutine;
using BeauPools;
using BeauUtil;

namespace Robo.Materials
{
    public sealed class MaterialRuntime
    {
        /// <summary>
        /// Creates the runtime lazily; the constructor already stores itself in s_Instance and
        /// initializes, so the second Initialize call here returns early on its flag.
        /// </summary>
        internal static MaterialRuntime instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new MaterialRuntime();
                    s_Instance.Initialize();
                }
                return s_Instance;
            }
        }

        internal static bool instanceExists
        {
            get { return s_Instance != null; }
        }

        private static MaterialRuntime s_Instance;

        // Color palette texture.
        public const int PaletteSize = 1024;
        /// <summary>
        /// 1/1024 ≈ 0.000977, the UV width of one texel.
        /// </summary>
        public const float PaletteTexelSize = 1f / PaletteSize;
        public const int SwatchSize = 10;
        /// <summary>
        /// 1024 / 10 = 102 swatches per row in integer division, which leaves 4 unused texels at
        /// the right edge of each row.
        /// </summary>
        public const int SwatchesPerRow = PaletteSize / SwatchSize;
        /// <summary>
        /// 102 × 1024 = 104448 ids fit before y would run past the last row.
        /// </summary>
        public const int MaxSwatches = SwatchesPerRow * PaletteSize;

        [NonSerialized] internal Texture2D m_PaletteTexture;

        private void InitPaletteTexture()
        {
            if (m_PaletteTexture == null)
            {
                m_PaletteTexture = new Texture2D(PaletteSize, PaletteSize, GraphicsFormat.R8G8B8A8_UNorm, TextureCreationFlags.None);
                m_PaletteTexture.wrapMode = TextureWrapMode.Clamp;
                m_PaletteTexture.filterMode = FilterMode.Point;
            }

            Shader.SetGlobalTexture("_RoboMaterialPalette", m_PaletteTexture);
            // The vector follows the usual texel-size layout: inverse width and height in x and y,
            // and width and height in z and w.
            Shader.SetGlobalVector("_RoboMaterialPalette_Texel", new Vector4(PaletteTexelSize, PaletteTexelSize, PaletteSize, PaletteSize));
        }

        private void UploadSwatchToPaletteTexture(int inId, Color32[] inColors, int inChangeIndex)
        {
            // Maps an id to its strip, for example id 205: 205 % 102 = 1 so x = 10, and 205 / 102
            // = 2 so y = 2, covering texels 10 to 19 of row 2.
            int x = (inId % SwatchesPerRow) * SwatchSize;
            int y = (inId / SwatchesPerRow);

            // A change index of -1 rewrites all 10 texels of the strip from inColors; any other
            // value rewrites only the texel at that offset, taken from the same index of inColors.
            if (inChangeIndex == -1)
            {
                m_PaletteTexture.SetPixels32(x, y, SwatchSize, 1, inColors);
            }
            else
            {
                m_PaletteTexture.SetPixel(x + inChangeIndex, y, inColors[inChangeIndex]);
            }
        }

        private void UploadPaletteChanges()
        {
            // SetPixels32 and SetPixel only edit the CPU copy; Apply sends them to the GPU, which
            // is why UploadSwatches calls this once, after all writes.
            m_PaletteTexture.Apply();
        }

        private void DestroyPaletteTexture()
        {
            if (m_PaletteTexture)
            {
                // Destroy is only allowed while playing, so teardown in edit mode uses
                // DestroyImmediate.
                if (Application.isPlaying)
                {
                    UnityEngine.Object.Destroy(m_PaletteTexture);
                }
                else
                {
                    UnityEngine.Object.DestroyImmediate(m_PaletteTexture);
                }
                m_PaletteTexture = null;
            }
        }

        /// <summary>
        /// Returns the UV of the swatch's first texel, using the same mapping as the upload: id 205
        /// gives x = 10/1024 and y = 2/1024, with z and w zero and no half-texel offset.
        /// </summary>
        static public Vector4 GetSwatchUV(int inId)
        {
            float x = (inId % SwatchesPerRow) * SwatchSize * PaletteTexelSize;
            float y = (inId / SwatchesPerRow) * PaletteTexelSize;
            return new Vector4(x, y, 0, 0);
        }

        // Color swatch pool.

        // Initial size of swatch pool.
        private const int InitialSwatchPoolSize = 256;

        // Swatch pool.
        private DynamicPool<RoboMaterialSwatch> m_SwatchPool;

        // All swatches.
        private List<RoboMaterialSwatch> m_AllocatedSwatches = new List<RoboMaterialSwatch>();

        // Swatches queued for update.
        private List<RoboMaterialSwatch> m_SwatchesToUpload = new List<RoboMaterialSwatch>();

        // Upload method.
        private RoboMaterialSwatch.WriteChangesDelegate m_SwatchUploadDelegate;

        // Deferred swatch update tasks.
        private Routine m_DeferredSwatchUpload;

        // If currently uploading the swatches
        [NonSerialized] private bool m_UploadingSwatchChanges;

        private void InitSwatches()
        {
            m_SwatchPool = new DynamicPool<RoboMaterialSwatch>(InitialSwatchPoolSize, Pool.DefaultConstructor<RoboMaterialSwatch>(), true);
            m_AllocatedSwatches = new List<RoboMaterialSwatch>(InitialSwatchPoolSize);
            m_SwatchesToUpload = new List<RoboMaterialSwatch>(InitialSwatchPoolSize);

            // Converting the method group to a delegate once avoids allocating a new delegate for
            // each WriteChanges call in UploadSwatches.
            m_SwatchUploadDelegate = UploadSwatchToPaletteTexture;

            Pool.Prewarm(m_SwatchPool);
        }

        private RoboMaterialSwatch AllocSwatch()
        {
            RoboMaterialSwatch swatch = m_SwatchPool.Alloc();
            // Inserting at index id keeps the list sorted by id, which NextAvailableSwatchId
            // depends on.
            swatch.id = NextAvailableSwatchId();
            m_AllocatedSwatches.Insert(swatch.id, swatch);
            // A new swatch is queued at once so its strip gets written on the next deferred
            // upload.
            EnqueueSwatchUpdate(swatch);
            return swatch;
        }

        private void FreeSwatch(RoboMaterialSwatch inSwatch)
        {
            // Removal leaves a gap in the id sequence that the next allocation fills; the swatch
            // also leaves the upload queue, so a freed swatch is not written.
            m_AllocatedSwatches.Remove(inSwatch);
            m_SwatchesToUpload.Remove(inSwatch);
            m_SwatchPool.Free(inSwatch);
        }

        /// <summary>
        /// The first index whose swatch id differs from its position is a gap: ids [0, 1, 3] give
        /// 2. With no gap the count is returned, so [0, 1, 2] gives 3 and an empty list gives 0.
        /// </summary>
        private int NextAvailableSwatchId()
        {
            // this method only works if the array is sorted

            for(int i = 0, length = m_AllocatedSwatches.Count; i < length; i++)
            {
                if (m_AllocatedSwatches[i].id != i)
                {
                    return i;
                }
            }

            return m_AllocatedSwatches.Count;
        }

        static public RoboMaterialSwatch CreateSwatch()
        {
            return instance?.AllocSwatch();
        }

        static public void DestroySwatch(RoboMaterialSwatch inSwatch)
        {
            // Checking instanceExists first keeps teardown from building a fresh runtime through
            // the instance getter.
            if (instanceExists)
            {
                instance?.FreeSwatch(inSwatch);
            }
        }

        static public void UploadSwatchChanges(RoboMaterialSwatch inSwatch)
        {
            instance?.EnqueueSwatchUpdate(inSwatch);
        }

        static public void CancelSwatchChanges(RoboMaterialSwatch inSwatch)
        {
            instance?.RemoveSwatchUpdate(inSwatch);
        }

        private void EnqueueSwatchUpdate(RoboMaterialSwatch inSwatch)
        {
            m_SwatchesToUpload.Add(inSwatch);
            // Only one deferred routine is pending at a time; later enqueues join the list and are
            // written by that same call.
            if (!m_DeferredSwatchUpload)
            {
                m_DeferredSwatchUpload = Routine.StartCall(UploadSwatches);
            }
        }

        private void RemoveSwatchUpdate(RoboMaterialSwatch inSwatch)
        {
            m_SwatchesToUpload.Remove(inSwatch);
        }

        private void UploadSwatches()
        {
            // Recreates the texture if it was destroyed, so the writes below always have a target.
            if (m_PaletteTexture == null)
            {
                InitPaletteTexture();
            }

            m_UploadingSwatchChanges = true;
            // Each queued swatch writes its changes through the cached delegate into the texture,
            // and the queue is cleared afterwards.
            for (int i = m_SwatchesToUpload.Count - 1; i >= 0; i--)
            {
                m_SwatchesToUpload[i].WriteChanges(m_SwatchUploadDelegate);
            }
            m_SwatchesToUpload.Clear();
            m_UploadingSwatchChanges = false;

            UploadPaletteChanges();
        }

        private void ResetSwatches()
        {
            m_SwatchesToUpload.Clear();
            // Returns every allocated swatch to the pool and stops any pending upload.
            Pool.Free(m_SwatchPool, m_AllocatedSwatches);
            m_DeferredSwatchUpload.Stop();
        }

        // Runtime behavior.

        private bool m_Initialized = false;
        private MaterialRuntimeAsset m_Asset;

        public MaterialDatabase database
        {
            // Null when the asset could not be loaded from Resources.
            get { return m_Asset?.database; }
        }

        public MaterialRuntime()
        {
            s_Instance = this;
            Initialize();
        }

        ~MaterialRuntime()
        {
            // The finalizer clears the singleton and releases the texture.
            s_Instance = null;
            DestroyPaletteTexture();
        }

        private void Initialize()
        {
            // The flag makes repeated calls harmless.
            if (m_Initialized)
                return;

            // Loads the asset named MaterialRuntimeAsset from a Resources folder; database is null
            // if the asset is absent.
            m_Asset = Resources.Load<MaterialRuntimeAsset>("MaterialRuntimeAsset");

            InitPaletteTexture();
            InitSwatches();

            m_Initialized = true;
        }
    }
}
