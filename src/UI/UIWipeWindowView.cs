/*
 * Shows an inset view: a child camera renders into a 333x187 render texture that uiTexture
 * displays. LateUpdate keeps the camera over the target, and Update scrolls the texture offset of
 * the "Net" renderer by the target's velocity. Show and Hide toggle raderSetObject and the camera
 * together. Hide also clears the target, which stops both per-frame updates.
 */
using mun.net;
using UI;
using UI.Sound;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace UI
{
    public class UIWipeWindowView : UIView
    {

        [SerializeField] private UITexture uiTexture;
        [SerializeField] private GameObject raderSetObject;

        private RenderTexture renderTexture;
        private Camera renderCamera;
        private Rigidbody2D target;
        
        /// <summary>
        /// Static, so all instances share one block and ID, and each Awake replaces them.
        /// </summary>
        private static MaterialPropertyBlock materialPropertyBlock;
        private static int shaderMainTexID_ST = 0;

        private Renderer netRenderer;

        private float offsetX = 0.0f;

        public bool isActive {
            get { return raderSetObject.activeSelf; }
        }

        /// <summary>
        /// xy holds the tiling (16 by 10), and zw holds the offset that Update accumulates.
        /// </summary>
        private Vector4 shaderTilingAndOffset = new Vector4(16.0f, 10.0f, 0.0f, 0.0f);

        private Vector3 cachePosition;
        public void SetCameraPosition(Vector3 position)
        {
            cachePosition = position;
            // Only x and y follow the input.
            cachePosition.z = 0.0f;
            renderCamera.transform.position = cachePosition;
        }

        public void SetTarget(Rigidbody2D target)
        {
            this.target = target;

            //ネットモデルとターゲットの初期位置合わせ
            SetCameraPosition(target.position);
        }
        
        public override void Show(params object[] input)
        {
            raderSetObject.SetActive(true); 
            renderCamera.gameObject.SetActive(true);
        }
        
        public override void Hide()
        {
            target = null;
            raderSetObject.SetActive(false);
            renderCamera.gameObject.SetActive(false);
        }

        public override void OnLock()
        {}
        
        public override void OnUnLock()
        {}
        
        private void Awake()
        {     
            renderCamera = transform.Find("Camera").GetComponent<Camera>();
            renderTexture = new RenderTexture(333, 187, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);

            var mask = raderSetObject.transform.Find("Mask").GetComponent<UIPanel>();
            mask.depth=this.transform.GetComponent<UIPanel>().depth;

            renderCamera.targetTexture = renderTexture;
            uiTexture.mainTexture = renderTexture;

            // Starts hidden until Show.
            raderSetObject.SetActive(false);
            renderCamera.gameObject.SetActive(false);

            materialPropertyBlock = new MaterialPropertyBlock();
            shaderMainTexID_ST = Shader.PropertyToID("_MainTex_ST");

            netRenderer = renderCamera.transform.Find("Net").GetComponent<Renderer>();
        
        }
        
        private void OnDestroy()
        {
            // The texture is created in Awake and needs explicit destruction.
            Destroy(renderTexture);
        }
        
        private void Update()
        {
            if(target!=null){
                // The offset grows by velocity times frame time; for example, velocity.x 2 at 0.02
                // s adds 0.04. The property block changes only this renderer, not its shared
                // material.
                shaderTilingAndOffset.z += target.velocity.x*Time.deltaTime;
                shaderTilingAndOffset.w += target.velocity.y*Time.deltaTime;
                
                materialPropertyBlock.SetVector (shaderMainTexID_ST, shaderTilingAndOffset);
                netRenderer.SetPropertyBlock(materialPropertyBlock);
            }
        }

        private void LateUpdate()
        {
            // Runs after every Update, so the camera uses the target's position from this frame.
            if (target != null)
            {
                SetCameraPosition(target.transform.position);
            }
        }

    }
}
