using System;
using SkiaSharp;
using CyveLia.Extensions;
using CyveLia.Resources.Styles;

namespace CyveLia.ViewModels.Pririzo.PositionView
{
	/// <summary>
	/// Class to create tendency bar images
	/// </summary>
	public class CreateTendencyBar
	{
		/// <summary>
		/// Fontsize of the value in the arrow
		/// </summary>
		private static readonly float TendencyValueFontSize = 30f;

		/// <summary>
		/// The ratio between the size of the circle around the text value and the text.
		/// </summary>
		private static readonly float ScaleOfCircleToValue = 0.6f;

		private static readonly float MinScaleOffset = 0.01f;

		private readonly SKPaint m_arrowPainter;
		private readonly SKPaint m_arrowValuePainter;
		private readonly SKPaint m_arrowValueBackgroundPainter;
		//Margin from the border of the canvas
		private static readonly float MarginValue = 10;

		private static readonly float MarginChainage = 10;
		private static readonly float Margin = 13;

		private float m_scale;
		//Diagonal arrow
		private float m_backX;
		private float m_backY;
		private float m_frontY;
		private float m_frontX;
		private float m_middleX;
		private float m_middleY;
		//Diagonal arrow
		private float m_middleBackX;
		private float m_middleBackY;
		/// <summary>
		/// The top points of the hozontal part of the predicted point cross
		/// </summary>
		private float m_predictedPointLineHozY1;
		/// <summary>
		/// The bottom points of the hozontal part of the predicted point cross
		/// </summary>
		private float m_predictedPointLineHozY2;
		/// <summary>
		/// The left points of the hozontal part of the predicted point cross
		/// </summary>
		private float m_predictedPointLineHozX1;
		/// <summary>
		/// The right points of the hozontal part of the predicted point cross
		/// </summary>
		private float m_predictedPointLineHozX2;
		/// <summary>
		/// The left points of the vertical part of the predicted point cross
		/// </summary>
		private float m_predictedPointLineVertX1;
		/// <summary>
		/// The right points of the vertical part of the predicted point cross
		/// </summary>
		private float m_predictedPointLineVertX2;
		/// <summary>
		/// The top points of the vertical part of the predicted point cross
		/// </summary>
		private float m_predictedPointLineVertY1;
		/// <summary>
		/// The bottom points of the vertical part of the predicted point cross
		/// </summary>
		private float m_predictedPointLineVertY2;

		private readonly SKCanvas m_canvas;
		private readonly bool m_horizontal;
		private readonly TendencyBarModelDto m_tendencyBarModel;
		private readonly int m_height;
		private readonly int m_width;
		private readonly bool m_hasMiddle;

		public CreateTendencyBar(SKCanvas canvas, int height, int width, TendencyBarModelDto tendencyBarModel, bool isHorizontal)
		{
			m_canvas = canvas;
			m_height = height;
			m_width = width;
			m_horizontal = isHorizontal;
			m_tendencyBarModel = tendencyBarModel;
			// Only machine types Three and Five draw the middle point and the second arrow.
			m_hasMiddle = tendencyBarModel.MachineType == (int)NavigationUiMachineType.Three || tendencyBarModel.MachineType == (int)NavigationUiMachineType.Five;

			m_arrowPainter = new SKPaint()
			{
				Color = SKColors.Black,
				IsStroke = true,
				StrokeWidth = 4,
				Style = SKPaintStyle.Stroke
			};
			m_arrowValuePainter = new SKPaint()
			{
				IsStroke = false,
				Style = SKPaintStyle.Fill,
				IsAntialias = true,
				TextSize = TendencyValueFontSize
			};
			m_arrowValueBackgroundPainter = new SKPaint()
			{
				Color = SKColors.White,
				Style = SKPaintStyle.Fill
			};
		}

		/// <summary>
		/// The method draws shape depending of the horizontol flag
		/// </summary>
		public void Draw()
		{
			if (m_horizontal)
			{
				DrawHorizontalTendencyBar(m_tendencyBarModel, m_height, m_width);
			}
			else
			{
				DrawVerticalTendencyBar(m_tendencyBarModel, m_height, m_width);
			}
		}

		/// <summary>
		/// Creates an image with padding around it using drawing primitives.
		/// </summary>
		public void DrawVerticalTendencyBar(TendencyBarModelDto model, int height, int width)
		{
			using var centerLinePaint = new SKPaint { Color = PririzoBrushesProvider.ColorScaleBlue03, StrokeWidth = 2, Style = SKPaintStyle.Stroke };
			//Clears the earlier event
			m_canvas.Clear();

			var canvasHeight = height;
			var canvasWidth = width;

			//If the has middle is true, then the middle text and ticker should be drawn and the scale must be calculated from the max tendency
			//The VSP offset
			var maxOffset = CalculateMaxOffset(model);
			//Which part of the image is scale
			//The center line of the arrows.
			var currentCenterBarY = canvasHeight * 0.5f;
			//Size of the predicted point
			var predictedSize = 15;
			//Draw the horizontal line
			m_canvas.DrawLine(MarginValue, currentCenterBarY, canvasWidth - MarginValue, currentCenterBarY, centerLinePaint);

			//Calculate the scale related to the tendency and offset
			var scale = 0f;
			if (maxOffset.HasValue && !maxOffset.Value.EqualsEpsilon(0))
			{
				// Pixels per offset unit: the offset with the largest magnitude reaches the centre
				// line minus both margins. With a height of 400 and a max offset of 2, (200 - 10 -
				// 13) / 2 = 88.5. When there is no max offset the scale stays 0, so every point
				// sits on the centre line.
				scale = (float)((currentCenterBarY - MarginChainage - Margin) / maxOffset.Value);
			}

			//If Vsp2 offset i.e. Back offset has a value, offset is drawn on the bar, otherwise in the center of the bar
			if (model.Offset2.HasValue)
			{
				m_backY = (float)(currentCenterBarY - model.Offset2.Value * scale);
				m_backX = MarginValue;
			}
			else
			{
				m_backY = currentCenterBarY;
				m_backX = MarginValue;
			}

			//If Vsp2 has a value, and Vsp1 has a value
			if (model.ShowPredictedPoint)
			{
				var predictedPointBarX = canvasWidth - MarginValue - predictedSize;
				if (model.OffsetPredictedPoint.HasValue)
				{
					m_predictedPointLineHozY1 = m_predictedPointLineHozY2 = (float)(currentCenterBarY - model.OffsetPredictedPoint.Value * scale);
				}
				else
				{
					m_predictedPointLineHozY1 = m_predictedPointLineHozY2 = currentCenterBarY;
				}
				//Draw predicted point
				m_predictedPointLineHozX1 = predictedPointBarX - predictedSize;
				m_predictedPointLineHozX2 = predictedPointBarX + predictedSize;
				m_predictedPointLineVertX1 = m_predictedPointLineVertX2 = predictedPointBarX;
				m_predictedPointLineVertY1 = m_predictedPointLineHozY1 - predictedSize;
				m_predictedPointLineVertY2 = m_predictedPointLineHozY1 + predictedSize;

				//Calculate the ratio between the tide and the screen
				double? ratio = null;
				double? frontAdd = null;
				if (model.BackCurrPosX != null && model.PredictedPointCurrPosX != null)
				{
					//The x coordinate of the predicted point - the x coordinate of the back
					//Divided by the predicted point current position x - the back current position x
					ratio = (predictedPointBarX - m_backX) / (model.PredictedPointCurrPosX.Value - model.BackCurrPosX.Value);
					//The front screen position - the relative back position
					//Multiplied by the ratio between back than the back position og the value tide
					frontAdd = m_backX - (model.BackCurrPosX.Value * ratio);
				}
				else if (model.MiddleCurrPosX != null && model.PredictedPointCurrPosX != null)
				{
					//The x coordinate of the predicted point - the x coordinate of the middle
					//Divided by the predicted point current position x - the middle current position x
					ratio = (predictedPointBarX - m_backX) / (model.PredictedPointCurrPosX.Value - model.MiddleCurrPosX.Value);
					//The front screen position - the relative middle position
					//Multiplied by the ratio between middle than the back position og the value tide
					frontAdd = m_backX - (model.MiddleCurrPosX.Value * ratio);
				}

				// The front uses the same linear map, frontX = pos * ratio + frontAdd. Without a
				// ratio it falls back to three quarters of the way to the cross.
				if (null != model.Offset1 && null != model.FrontCurrPosX && ratio != null)
				{
					m_frontY = (float)(currentCenterBarY - model.Offset1.Value * scale);
					m_frontX = (float)(model.FrontCurrPosX.Value * ratio + frontAdd.Value);
				}
				else
				{
					m_frontY = currentCenterBarY;
					m_frontX = MarginValue + 3 * (predictedPointBarX - MarginValue) / 4;
				}

				if (model.OffsetMiddle.HasValue && model.MiddleCurrPosX.HasValue && ratio != null)
				{
					m_middleY = (float)(currentCenterBarY - model.OffsetMiddle.Value * scale);
					m_middleX = (float)(model.MiddleCurrPosX.Value * ratio + frontAdd.Value);
				}
				else
				{
					m_middleY = currentCenterBarY;
					m_middleX = MarginValue + 2 * (predictedPointBarX - MarginValue) / 4;
				}


				// The middle-back point falls back to one quarter of the way, and the middle point
				// to one half, so the default order runs back, middle-back, middle, front.
				if (model.OffsetMiddleBack.HasValue && model.MiddleBackCurrPosX.HasValue && ratio != null && frontAdd != null)
				{
					m_middleBackY = (float)(currentCenterBarY - model.OffsetMiddleBack.Value * scale);
					m_middleBackX = (float)(model.MiddleBackCurrPosX.Value * ratio + frontAdd.Value);
				}
				else
				{
					m_middleBackY = currentCenterBarY;
					m_middleBackX = MarginValue + (predictedPointBarX - MarginValue) / 4;
				}
			}
			else
			{
				// With no predicted point, the front is pinned to the far margin and the map runs
				// from back to front instead.
				m_frontX = canvasWidth - MarginValue;
				if (model.Offset1.HasValue)
				{
					m_frontY = (float)(currentCenterBarY - model.Offset1.Value * scale);
				}
				else
				{
					m_frontY = currentCenterBarY;
				}

				double? ratio = null;
				double? frontAdd = null;
				if (model.BackCurrPosX != null && model.FrontCurrPosX != null)
				{
					// Equal front and back positions give a zero divisor. Double division then
					// gives infinity or NaN instead of throwing.
					ratio = (m_frontX - m_backX) / (model.FrontCurrPosX.Value - model.BackCurrPosX.Value);
					frontAdd = m_backX - (model.BackCurrPosX.Value * ratio);
				}

				if (model.OffsetMiddle.HasValue && model.MiddleCurrPosX.HasValue && ratio != null)
				{
					m_middleY = (float)(currentCenterBarY - model.OffsetMiddle.Value * scale);
					m_middleX = (float)(model.MiddleCurrPosX.Value * ratio + frontAdd.Value);
				}
				else
				{
					m_middleY = currentCenterBarY;
					// The defaults split the back-to-front span into thirds, with middle-back at
					// 1/3 and middle at 2/3.
					m_middleX = MarginValue + 2 * (m_frontX - MarginValue) / 3;
				}

				if (model.OffsetMiddleBack.HasValue && model.MiddleBackCurrPosX.HasValue && ratio != null && frontAdd != null)
				{
					m_middleBackY = (float)(currentCenterBarY - model.OffsetMiddleBack.Value * scale);
					m_middleBackX = (float)(model.MiddleBackCurrPosX.Value * ratio + frontAdd.Value);
				}
				else
				{
					m_middleBackY = currentCenterBarY;
					m_middleBackX = MarginValue + (m_frontX - MarginValue) / 3;
				}
			}

			if (model.ShowPredictedPoint)
			{
				m_canvas.DrawLine(m_predictedPointLineHozX1, m_predictedPointLineHozY1, m_predictedPointLineHozX2, m_predictedPointLineHozY2, m_arrowPainter);
				m_canvas.DrawLine(m_predictedPointLineVertX1, m_predictedPointLineVertY1, m_predictedPointLineVertX2, m_predictedPointLineVertY2, m_arrowPainter);
			}
			m_canvas.DrawCircle(new SKPoint(m_backX, m_backY), 5, m_arrowPainter);

			var tendencyFrontRenderedText = model.TendencyFront is null ? "---" : model.TendencyFrontRendered;
			var tendencyFrontX = m_arrowValuePainter.MeasureText(tendencyFrontRenderedText);
			var tendencyBackRenderedText = model.TendencyBack is null ? "---" : model.TendencyBackRendered;
			var tendencyBackX = m_arrowValuePainter.MeasureText(tendencyBackRenderedText);

			if (m_hasMiddle)
			{
				this.DrawArrow(new SKPoint(m_backX, m_backY), new SKPoint(m_middleBackX, m_middleBackY), 10, 10, true);
				// The label Y uses the front text width, not the back width, as a rough vertical
				// offset that pushes the baseline down toward the circle centre.
				var middleBackPoint = new SKPoint((m_backX + m_middleBackX - tendencyBackX) / 2, (m_backY + m_middleBackY + tendencyFrontX / 2) / 2);

				//Arrow4's center
				m_canvas.DrawCircle(new SKPoint((m_backX + m_middleBackX) / 2, (m_backY + m_middleBackY) / 2), TendencyValueFontSize * ScaleOfCircleToValue, m_arrowValueBackgroundPainter);
				m_canvas.DrawText(tendencyBackRenderedText, middleBackPoint, m_arrowValuePainter);

				this.DrawArrow(new SKPoint(m_middleX, m_middleY), new SKPoint(m_frontX, m_frontY), 10, 10, true);
				var frontPoint = new SKPoint((m_middleX + m_frontX - tendencyFrontX) / 2, (m_middleY + m_frontY + tendencyFrontX / 2) / 2);

				m_canvas.DrawCircle(new SKPoint((m_middleX + m_frontX) / 2, (m_middleY + m_frontY) / 2), TendencyValueFontSize * ScaleOfCircleToValue, m_arrowValueBackgroundPainter);
				m_canvas.DrawText(tendencyFrontRenderedText, frontPoint, m_arrowValuePainter);

				m_canvas.DrawCircle(new SKPoint(m_middleX, m_middleY), 5, m_arrowPainter);
			}
			else
			{
				DrawArrow(new SKPoint(m_backX, m_backY), new SKPoint(m_frontX, m_frontY), 10, 10, true);
				var frontPoint = new SKPoint((m_backX + m_frontX - tendencyFrontX) / 2, (m_backY + m_frontY + tendencyFrontX / 2) / 2);

				//Text and circle for the tile value
				m_canvas.DrawCircle(new SKPoint((m_backX + m_frontX) / 2, (m_backY + m_frontY) / 2), TendencyValueFontSize * ScaleOfCircleToValue, m_arrowValueBackgroundPainter);
				m_canvas.DrawText(tendencyFrontRenderedText, frontPoint, m_arrowValuePainter);
			}
		}

		/// <summary>
		/// Draws the horizontal tendency bar using the drawing action method
		/// </summary>
		public void DrawHorizontalTendencyBar(TendencyBarModelDto model, int height, int width)
		{
			using var centerLinePaint = new SKPaint { Color = PririzoBrushesProvider.ColorScaleBlue03, StrokeWidth = 2, Style = SKPaintStyle.Stroke };
			//Clears the earlier event
			m_canvas.Clear();

			var canvasHeight = height;
			var canvasWidth = width;

			//If the has middle is true, then the middle text and ticker should be drawn and the scale must be calculated from the max tendency
			//The VSP offset
			var maxOffset = CalculateMaxOffset(model);
			//Which part of the image is scale
			//The center line of the arrows.
			var currentCenterBarX = canvasWidth * 0.5f;
			//Size of the predicted point
			var predictedSize = 15;
			//Draw the vertical line
			m_canvas.DrawLine(currentCenterBarX, MarginValue, currentCenterBarX, canvasHeight - MarginValue, centerLinePaint);

			//Calculate the scale related to the tendency and offset
			// Without a usable max offset the scale is 0, as in the vertical bar, so every point
			// sits on the centre line.
			m_scale = 0f;
			if (maxOffset.HasValue && !maxOffset.Value.EqualsEpsilon(0))
			{
				m_scale = (float)((currentCenterBarX - MarginChainage - Margin) / maxOffset.Value);
			}

			//If Vsp2 offset i.e. Back offset has a value, offset is drawn on the bar, otherwise in the center of the bar
			if (model.Offset2.HasValue)
			{
				// The horizontal bar adds the offset where the vertical bar subtracts it, so
				// positive offsets go right here and up there.
				m_backX = (float)(currentCenterBarX + model.Offset2.Value * m_scale);
				m_backY = canvasHeight - MarginValue;
			}
			else
			{
				m_backX = currentCenterBarX;
				m_backY = canvasHeight - MarginValue;
			}

			//If Vsp2 has a value, and Vsp1 has a value
			if (model.ShowPredictedPoint)
			{
				// The horizontal bar runs bottom to top: back sits at the bottom margin, and the
				// cross sits at the top margin plus predictedSize.
				var predictedPointBarY = MarginValue + predictedSize;
				if (model.OffsetPredictedPoint.HasValue)
				{
					m_predictedPointLineHozX1 = m_predictedPointLineHozX2 = (float)(currentCenterBarX + model.OffsetPredictedPoint.Value * m_scale);
				}
				else
				{
					m_predictedPointLineHozX1 = m_predictedPointLineHozX2 = currentCenterBarX;
				}
				//Draw predicted point
				m_predictedPointLineHozY1 = predictedPointBarY - predictedSize;
				m_predictedPointLineHozY2 = predictedPointBarY + predictedSize;
				m_predictedPointLineVertX1 = m_predictedPointLineHozX1 - predictedSize;
				m_predictedPointLineVertX2 = m_predictedPointLineHozX1 + predictedSize;
				m_predictedPointLineVertY1 = m_predictedPointLineVertY2 = predictedPointBarY;

				//Calculate the ratio between the tide and the screen
				double? ratio = null;
				double? frontAdd = null;
				if (model.BackCurrPosX != null && model.PredictedPointCurrPosX != null)
				{
					//The x coordinate of the predicted point - the x coordinate of the back
					//Divided by the predicted point current position x - the back current position x
					ratio = (predictedPointBarY - m_backY) / (model.PredictedPointCurrPosX.Value - model.BackCurrPosX.Value);
					//The front screen position - the relative back position
					//Multiplied by the ratio between back than the back position og the value tide
					frontAdd = m_backY - (model.BackCurrPosX.Value * ratio);
				}
				else if (model.MiddleCurrPosX != null && model.PredictedPointCurrPosX != null)
				{
					//The x coordinate of the predicted point - the x coordinate of the middle
					//Divided by the predicted point current position x - the middle current position x
					ratio = (predictedPointBarY - m_backY) / (model.PredictedPointCurrPosX.Value - model.MiddleCurrPosX.Value);
					//The front screen position - the relative middle position
					//Multiplied by the ratio between middle than the back position og the value tide
					frontAdd = m_backY - (model.MiddleCurrPosX.Value * ratio);
				}

				if (null != model.Offset1 && null != model.FrontCurrPosX && ratio != null)
				{
					m_frontX = (float)(currentCenterBarX + model.Offset1.Value * m_scale);
					m_frontY = (float)(model.FrontCurrPosX.Value * ratio + frontAdd.Value);
				}
				else
				{
					m_frontX = currentCenterBarX;
					// The fallback positions are measured upward from the bottom margin, as three
					// quarters, one half and one quarter of the way to the cross.
					m_frontY = canvasHeight - MarginValue - 3 * (canvasHeight - MarginValue - predictedPointBarY) / 4;
				}

				if (model.OffsetMiddle.HasValue && model.MiddleCurrPosX.HasValue && ratio != null)
				{
					m_middleX = (float)(currentCenterBarX + model.OffsetMiddle.Value * m_scale);
					m_middleY = (float)(model.MiddleCurrPosX.Value * ratio + frontAdd.Value);
				}
				else
				{
					m_middleX = currentCenterBarX;
					m_middleY = canvasHeight - MarginValue - 2 * (canvasHeight - MarginValue - predictedPointBarY) / 4;
				}


				if (model.OffsetMiddleBack.HasValue && model.MiddleBackCurrPosX.HasValue && ratio != null && frontAdd != null)
				{
					m_middleBackX = (float)(currentCenterBarX + model.OffsetMiddleBack.Value * m_scale);
					m_middleBackY = (float)(model.MiddleBackCurrPosX.Value * ratio + frontAdd.Value);
				}
				else
				{
					m_middleBackX = currentCenterBarX;
					m_middleBackY = canvasHeight - MarginValue - (canvasHeight - MarginValue - predictedPointBarY) / 4;
				}
			}
			else
			{
				m_frontY = MarginValue;
				if (model.Offset1.HasValue)
				{
					m_frontX = (float)(currentCenterBarX + model.Offset1.Value * m_scale);
				}
				else
				{
					m_frontX = currentCenterBarX;
				}

				double? ratio = null;
				double? frontAdd = null;
				if (model.BackCurrPosX != null && model.FrontCurrPosX != null)
				{
					// The ratio is negative here because the front Y is above the back Y. Larger
					// positions therefore map higher up the screen.
					ratio = (m_frontY - m_backY) / (model.FrontCurrPosX.Value - model.BackCurrPosX.Value);
					frontAdd = m_backY - (model.BackCurrPosX.Value * ratio);
				}

				if (model.OffsetMiddle.HasValue && model.MiddleCurrPosX.HasValue && ratio != null)
				{
					m_middleX = (float)(currentCenterBarX + model.OffsetMiddle.Value * m_scale);
					m_middleY = (float)(model.MiddleCurrPosX.Value * ratio + frontAdd.Value);
				}
				else
				{
					m_middleX = currentCenterBarX;
					m_middleY = canvasHeight - MarginValue - 2 * (canvasHeight - MarginValue - m_frontY) / 3;
				}

				if (model.OffsetMiddleBack.HasValue && model.MiddleBackCurrPosX.HasValue && ratio != null && frontAdd != null)
				{
					m_middleBackX = (float)(currentCenterBarX + model.OffsetMiddleBack.Value * m_scale);
					m_middleBackY = (float)(model.MiddleBackCurrPosX.Value * ratio + frontAdd.Value);
				}
				else
				{
					m_middleBackX = currentCenterBarX;
					m_middleBackY = canvasHeight - MarginValue - (canvasHeight - MarginValue - m_frontY) / 3;
				}
			}

			if (model.ShowPredictedPoint)
			{
				m_canvas.DrawLine(m_predictedPointLineHozX1, m_predictedPointLineHozY1, m_predictedPointLineHozX2, m_predictedPointLineHozY2, m_arrowPainter);
				m_canvas.DrawLine(m_predictedPointLineVertX1, m_predictedPointLineVertY1, m_predictedPointLineVertX2, m_predictedPointLineVertY2, m_arrowPainter);
			}
			m_canvas.DrawCircle(new SKPoint(m_backX, m_backY), 5, m_arrowPainter);

			var tendencyFrontRenderedText = model.TendencyFront is null ? "---" : model.TendencyFrontRendered;
			var tendencyFrontX = m_arrowValuePainter.MeasureText(tendencyFrontRenderedText);

			var tendencyBackRenderedText = model.TendencyBack is null ? "---" : model.TendencyBackRendered;
			var tendencyBackX = m_arrowValuePainter.MeasureText(tendencyBackRenderedText);

			if (m_hasMiddle)
			{
				this.DrawArrow(new SKPoint(m_backX, m_backY), new SKPoint(m_middleBackX, m_middleBackY), 10, 10, true);
				var middleBackPoint = new SKPoint((m_backX + m_middleBackX - tendencyBackX) / 2, (m_backY + m_middleBackY) / 2);

				//Arrow4's center
				m_canvas.DrawCircle(new SKPoint((m_backX + m_middleBackX) / 2, (m_backY + m_middleBackY - TendencyValueFontSize * ScaleOfCircleToValue) / 2), TendencyValueFontSize * ScaleOfCircleToValue, m_arrowValueBackgroundPainter);
				m_canvas.DrawText(tendencyBackRenderedText, middleBackPoint, m_arrowValuePainter);

				this.DrawArrow(new SKPoint(m_middleX, m_middleY), new SKPoint(m_frontX, m_frontY), 10, 10, true);
				var frontPoint = new SKPoint((m_middleX + m_frontX - tendencyFrontX) / 2, (m_middleY + m_frontY) / 2);

				//Arrow6's center
				m_canvas.DrawCircle(new SKPoint((m_middleX + m_frontX) / 2, (m_middleY + m_frontY - TendencyValueFontSize * ScaleOfCircleToValue) / 2), TendencyValueFontSize * ScaleOfCircleToValue, m_arrowValueBackgroundPainter);
				m_canvas.DrawText(tendencyFrontRenderedText, frontPoint, m_arrowValuePainter);

				m_canvas.DrawCircle(new SKPoint(m_middleX, m_middleY), 5, m_arrowPainter);
			}
			else
			{
				DrawArrow(new SKPoint(m_backX, m_backY), new SKPoint(m_frontX, m_frontY), 10, 10, true);
				var frontPoint = new SKPoint((m_backX + m_frontX - tendencyFrontX) / 2, (m_backY + m_frontY) / 2);

				//Text and circle for the tile value
				m_canvas.DrawCircle(new SKPoint((m_backX + m_frontX) / 2, (m_backY + m_frontY - TendencyValueFontSize * ScaleOfCircleToValue) / 2), TendencyValueFontSize * ScaleOfCircleToValue, m_arrowValueBackgroundPainter);
				m_canvas.DrawText(tendencyFrontRenderedText, frontPoint, m_arrowValuePainter);
			}
		}


		/// <summary>
		/// Simple arrow/line anywhere between points, draws in a vertical direction.
		/// Allows for configuring the shape of the head.
		/// </summary>
		/// <see cref="https://stackoverflow.com/questions/5210400/why-theres-no-gdiplus-drawarrow-like-method-to-draw-an-arrow"/>
		public void DrawArrow(SKPoint pt1, SKPoint pt2, float headWidth, float headHeight, bool headFilled)
		{
			// The angle points from the head back toward the tail, so p1 and p2 are the two barb
			// points behind pt2.
			float angle = (float)Math.Atan2(pt1.Y - pt2.Y, pt1.X - pt2.X);
			float sine = (float)Math.Sin(angle);
			float cosine = (float)Math.Cos(angle);

			SKPoint p1, p2;
			// These points are the head offset (headWidth, ±headHeight) rotated by the angle. For
			// a horizontal arrow pointing right, with angle π and sizes of 10, they give pt2 +
			// (-10, -10) and pt2 + (-10, +10).
			p1 = new SKPoint(pt2.X + (headWidth * cosine - headHeight * sine), pt2.Y + (headWidth * sine + headHeight * cosine));
			p2 = new SKPoint(pt2.X + (headWidth * cosine + headHeight * sine), pt2.Y - (headHeight * cosine - headWidth * sine));
			var centerPoint = new SKPoint((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);

			using SKPath path = new SKPath();

			if (headFilled)
			{
				// The shaft stops at the midpoint of the barb base, so the stroke does not run
				// through the tip.
				path.MoveTo(pt1);
				path.LineTo(centerPoint);
				path.MoveTo(p1);
				path.LineTo(p2);
				path.LineTo(pt2);
				path.LineTo(p1);
			}
			else
			{
				path.MoveTo(pt1);
				path.LineTo(pt2);
				path.LineTo(p1);
				path.LineTo(pt2);
				path.LineTo(p2);
			}

			// Close only affects the last contour. In the filled case it closes the head triangle.
			// Because the paint is a stroke, the head is outlined, not filled.
			path.Close();
			m_canvas.DrawPath(path, m_arrowPainter);
		}
		private double? CalculateMaxOffset(TendencyBarModelDto dataModel)
		{
			//The minimum is round up the represented deviation, or deviation to the nearest value.

			//The VSP offset
			if (dataModel.Offset1 == null || dataModel.Offset2 == null) { return null; }
			// The scale is taken from the largest absolute offset, so every drawn point stays
			// within the margins on either side of the centre line.
			double maxOffset = Math.Max(Math.Abs(dataModel.Offset1.Value), Math.Abs(dataModel.Offset2.Value));

			// A missing predicted-point offset counts as 0, so it never raises the maximum.
			double maxOffsetPredictedPoint = dataModel.OffsetPredictedPoint is null ? 0 : Math.Abs(dataModel.OffsetPredictedPoint.Value);
			maxOffset = Math.Max(maxOffset, maxOffsetPredictedPoint);

			switch ((NavigationUiMachineType)dataModel.MachineType)
			{
				case NavigationUiMachineType.Two:
					{
						// The MinScaleOffset floor keeps the divisor at 0.01 or more. With all
						// offsets zero the scale becomes (half - 23) / 0.01, and each point still
						// lands on the centre line because its offset is 0.
						return Math.Max(maxOffset, MinScaleOffset);
					}
				case NavigationUiMachineType.Three:
				case NavigationUiMachineType.Five:
					{
						// Machines with a middle point need both middle offsets. Without them the
						// result is null and no scale is applied.
						if (dataModel.OffsetMiddle is null || dataModel.OffsetMiddleBack is null) { return null; }
						double maxToBackMiddle = Math.Max(Math.Abs(dataModel.OffsetMiddle.Value), Math.Abs(dataModel.OffsetMiddleBack.Value));
						return Math.Max(Math.Max(maxOffset, maxToBackMiddle), MinScaleOffset);
					}
			}

			// Any machine type other than Two, Three or Five throws, and so does Draw.
			throw new ArgumentOutOfRangeException(nameof(dataModel.MachineType));
		}
	}
}
