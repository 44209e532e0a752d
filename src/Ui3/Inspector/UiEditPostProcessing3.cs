/*
 * Inspector panel for the project's post-processing. Opening it points the VideoDebug component at
 * the camera's PostProcessLayer and at the waveform and histogram images, enables it, and binds
 * the toggle and sliders to fields of the current project's postProcessSetting. Every control
 * callback writes its field and then calls PostProcessingSystem3.Apply, so each change is applied
 * at once. While VideoDebug is enabled, Update copies the layer's vectorscope output through a
 * material into the render texture shown by the vectorscope image. Closing the panel disables
 * VideoDebug, which also stops that per-frame copy.
 */
using VirtualStudio3.Base3;
using VirtualStudio3.PostProcessing3;
using VirtualStudio3.Project3;
using VirtualStudio3.Ui3.Cg3;
using UnityEngine;
using UnityEngine.UI;

namespace VirtualStudio3.Ui3.Inspector
{
	public class UiEditPostProcessing3 : MonoBehaviour, IInspectorPanel
	{
		[SerializeField] private VideoDebug _videoDebug;
		[SerializeField] private Camera _camera;
		[SerializeField] private RawImage _imageWaveform;
		[SerializeField] private RawImage _imageHistogram;
		[SerializeField] private RawImage _imageVectorscope;
		[SerializeField] private RenderTexture _rtVectorscope;
		[SerializeField] private Material _matVectorscope;
		[SerializeField] private CgToggle3 _cgGradingEnabled;
		[SerializeField] private CgSlider3 _cgExposure;
		[SerializeField] private CgSlider3 _cgSaturation;
		[SerializeField] private CgSlider3 _cgContrast;
		[SerializeField] private CgSlider3 _cgColorTemperature;
		[SerializeField] private CgSlider3 _cgHueShift;
		[SerializeField] private CgSlider3 _cgChromaticAbberationIntensity;
		[SerializeField] private CgSlider3 _cgVignetteIntensity;
		[SerializeField] private CgSlider3 _cgGrainIntensity;
		[SerializeField] private CgSlider3 _cgGrainSize;
		[SerializeField] private CgSlider3 _cgBloomIntensity;
		[SerializeField] private CgSlider3 _cgBloomThreshold;


		public void OnOpen(InspectorArgs args)
		{
			Initialize();
		}

		public void OnClose()
		{
			// Disabling this also stops Update's per-frame blit, because Update returns early
			// while the component is off.
			_videoDebug.enabled = false;
		}

		private void Initialize()
		{
			// This must be set before the component is enabled, because once enabled, Update reads
			// postProcessLayer's debug layer every frame.
			_videoDebug.postProcessLayer = _camera.GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessLayer>();
			_videoDebug.imageWaveForm = _imageWaveform;
			_videoDebug.imageHistogram = _imageHistogram;
			// The vectorscope image shows the render texture that Update fills, not the debug
			// layer's output directly.
			_imageVectorscope.texture = _rtVectorscope;
			_videoDebug.enabled = true;

			// The callbacks below write to the settings object captured here when the panel opens.
			var postProcessSetting = ProjectSystem3.currentProject.postProcessSetting;
			
			//--------------------------------------------------------------------
			// Color Grading

			_cgGradingEnabled.Configure(postProcessSetting.colorGradingEnabled,
				isOn => {postProcessSetting.colorGradingEnabled = isOn;
					PostProcessingSystem3.Apply();
				});

			// Exposure uses the range -10 to 10 with default 0, no display scaling, and two
			// decimals.
			_cgExposure.Configure(postProcessSetting.exposure, -10, 10, 0, 1f,"","f2",f=>
			{
				postProcessSetting.exposure = f;
				PostProcessingSystem3.Apply();
			});

			_cgSaturation.Configure(postProcessSetting.saturation, -100, 100, 0, 1f, "", "f2", f =>
			{
				postProcessSetting.saturation = f;
				PostProcessingSystem3.Apply();
			});

			_cgContrast.Configure(postProcessSetting.contrast, -100, 100, 0, 1f, "", "f2", f =>
			{
				postProcessSetting.contrast = f;
				PostProcessingSystem3.Apply();
			});

			_cgColorTemperature.Configure(postProcessSetting.temperature, -100, 100, 0, 1f, "", "f2", f =>
			{
				postProcessSetting.temperature = f;
				PostProcessingSystem3.Apply();
			});

			// Hue shift spans -180 to 180 and is labeled with a degree sign.
			_cgHueShift.Configure(postProcessSetting.hueShift, -180, 180, 0, 1f, " °", "f2", f =>
			{
				postProcessSetting.hueShift = f;
				PostProcessingSystem3.Apply();
			});

			//--------------------------------------------------------------------
			// Chromatic Abberation, Vignette, Grain

			_cgChromaticAbberationIntensity.Configure(postProcessSetting.chromaticAbberationIntensity, 0, 1f, 0f,
				100f, " %", "f0",f =>
				{
					postProcessSetting.chromaticAbberationIntensity = f;
					PostProcessingSystem3.Apply();
				});

			// The intensity sliders keep 0 to 1 in the setting and label it scaled by 100 as a
			// whole percent, so 0.25 reads as 25 %.
			_cgVignetteIntensity.Configure(postProcessSetting.vignetteIntensity, 0, 1f, 0f,
				100f, " %", "f0",f =>
				{
					postProcessSetting.vignetteIntensity = f;
					PostProcessingSystem3.Apply();
				});

			_cgGrainIntensity.Configure(postProcessSetting.grainIntensity, 0, 1f, 0f,
				100f, " %", "f0",f =>
				{
					postProcessSetting.grainIntensity = f;
					PostProcessingSystem3.Apply();
				});
			
			// Grain size ranges from 1 to 3 with default 1 and no scaling.
			_cgGrainSize.Configure(postProcessSetting.grainSize, 1, 3f, 1f,
				1f, "", "f2",f =>
				{
					postProcessSetting.grainSize = f;
					PostProcessingSystem3.Apply();
				});


			//--------------------------------------------------------------------
			// Bloom

			_cgBloomIntensity.Configure(postProcessSetting.bloomIntensity, 0, 10f, 0f,
				10f, " %", "f0",f =>
				{
					// Bloom intensity spans 0 to 10 and is labeled with a factor of 10 and a
					// percent sign, so the maximum 10 displays as 100 %.
					postProcessSetting.bloomIntensity = f;
					PostProcessingSystem3.Apply();
				});
			
			// Bloom threshold stays in 0 to 1 with default 0.9, shown as a whole percent.
			_cgBloomThreshold.Configure(postProcessSetting.bloomThreshold, 0, 1f, 0.9f,
				100f, " %", "f0",f =>
				{
					postProcessSetting.bloomThreshold = f;
					PostProcessingSystem3.Apply();
				});
			
		}

		private void Update()
		{
			if (!_videoDebug.enabled)
				return;
			// Runs each frame while the debug view is on, blitting the vectorscope output through
			// _matVectorscope into _rtVectorscope.
			Graphics.Blit(_videoDebug.postProcessLayer.debugLayer.vectorscope.output, _rtVectorscope, _matVectorscope);
		}
	}
}
