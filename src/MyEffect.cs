/*
 * Wraps a compiled pixel shader, loaded from a URI, as a WPF effect with one input brush and a
 * fixed set of double parameters. Each parameter is a dependency property whose callback copies
 * its value into a shader constant register. Several of them share c0 and c1, so a register holds
 * the value of whichever property wrote to it last. The constructor loads the shader, pushes every
 * default, then pushes the caller's named properties again. Any later property change writes its
 * register immediately.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace ImageTouch
{
    internal class MyEffect : ShaderEffect
    {
        /// <summary>
        /// Sampler register 0 holds the brush the shader reads its pixels from.
        /// </summary>
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(MyEffect), 0);
        /// <summary>
        /// Register use: c0 holds Threshold, Red, Size, Factor, Frequency, Width and Magnifier; c1
        /// holds Green, Amount, Height and Offset; c2 holds Blue.
        /// </summary>
        public static readonly DependencyProperty ThresholdProperty = DependencyProperty.Register("Threshold", typeof(double), typeof(MyEffect), new UIPropertyMetadata(0.25, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty RedProperty = DependencyProperty.Register("Red", typeof(double), typeof(MyEffect), new UIPropertyMetadata(0.5, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty GreenProperty = DependencyProperty.Register("Green", typeof(double), typeof(MyEffect), new UIPropertyMetadata(0.5, PixelShaderConstantCallback(1)));
        public static readonly DependencyProperty BlueProperty = DependencyProperty.Register("Blue", typeof(double), typeof(MyEffect), new UIPropertyMetadata(0.5, PixelShaderConstantCallback(2)));
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(double), typeof(MyEffect), new UIPropertyMetadata(0.1, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty FactorProperty = DependencyProperty.Register("Factor", typeof(double), typeof(MyEffect), new UIPropertyMetadata(0.5, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty FrequencyProperty = DependencyProperty.Register("Frequency", typeof(double), typeof(MyEffect), new UIPropertyMetadata(0.3, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty AmountProperty = DependencyProperty.Register("Amount", typeof(double), typeof(MyEffect), new UIPropertyMetadata(0.5, PixelShaderConstantCallback(1)));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(MyEffect), new UIPropertyMetadata(640.0, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(MyEffect), new UIPropertyMetadata(480.0, PixelShaderConstantCallback(1)));
        public static readonly DependencyProperty MagnifierProperty = DependencyProperty.Register("Magnifier", typeof(double), typeof(MyEffect), new UIPropertyMetadata(0.7, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(double), typeof(MyEffect), new UIPropertyMetadata(0.1, PixelShaderConstantCallback(1)));

        /// <param name="parameters">the properties the shader reads; their defaults are pushed last</param>
        public MyEffect(string name, params DependencyProperty[] parameters)
        {
            PixelShader shader = new PixelShader();
            // RelativeOrAbsolute lets name be either a pack URI or a relative resource path.
            shader.UriSource = new Uri(name, UriKind.RelativeOrAbsolute);
            PixelShader = shader;
            // Pushes every default into the shader at once. The registers are written in this
            // order, so when properties share a register the last one written wins: Magnifier (0.7)
            // in c0 and Offset (0.1) in c1, unless the shader's own parameters are given.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(ThresholdProperty);
            UpdateShaderValue(RedProperty);
            UpdateShaderValue(GreenProperty);
            UpdateShaderValue(BlueProperty);
            UpdateShaderValue(SizeProperty);
            UpdateShaderValue(FactorProperty);
            UpdateShaderValue(FrequencyProperty);
            UpdateShaderValue(AmountProperty);
            UpdateShaderValue(WidthProperty);
            UpdateShaderValue(HeightProperty);
            UpdateShaderValue(MagnifierProperty);
            UpdateShaderValue(OffsetProperty);
            // Naming a property here leaves its value in the shared register: passing
            // ThresholdProperty leaves 0.25 in c0 instead of Magnifier's 0.7.
            foreach (var parameter in parameters)
                UpdateShaderValue(parameter);
        }

        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        /// <summary>
        /// Setting this writes c0 at once and overwrites whatever another c0 property put there.
        /// </summary>
        public double Threshold
        {
            get { return (double)GetValue(ThresholdProperty); }
            set { SetValue(ThresholdProperty, value); }
        }

        public double Red
        {
            get { return (double)GetValue(RedProperty); }
            set { SetValue(RedProperty, value); }
        }

        public double Green
        {
            get { return (double)GetValue(GreenProperty); }
            set { SetValue(GreenProperty, value); }
        }

        public double Blue
        {
            get { return (double)GetValue(BlueProperty); }
            set { SetValue(BlueProperty, value); }
        }

        public double Size
        {
            get { return (double)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        public double Factor
        {
            get { return (double)GetValue(FactorProperty); }
            set { SetValue(FactorProperty, value); }
        }

        public double Frequency
        {
            get { return (double)GetValue(FrequencyProperty); }
            set { SetValue(FrequencyProperty, value); }
        }

        public double Amount
        {
            get { return (double)GetValue(AmountProperty); }
            set { SetValue(AmountProperty, value); }
        }

        /// <summary>
        /// Defaults to 640 in c0, where it competes with the other c0 properties; it is a shader
        /// parameter, not a layout size.
        /// </summary>
        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        /// <summary>
        /// Defaults to 480 in c1, shared with Green, Amount and Offset.
        /// </summary>
        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public double Magnifier
        {
            get { return (double)GetValue(MagnifierProperty); }
            set { SetValue(MagnifierProperty, value); }
        }

        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }
    }
}
