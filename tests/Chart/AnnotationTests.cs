/*
 * Tests chart annotations through a chart subclass that feeds mouse events into the chart's own
 * handlers. This covers hit testing, dragging, drawing new objects, toolbar commands and designer
 * save and load as a user would reach them. Each test attaches a fresh Annotations to a new chart
 * and adds shapes through Box or directly. It then checks positions, list order or properties.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DravoTec.Designer;
using DravoTec.WinForms.Annotation;
using Xunit;

namespace Tests.Chart
{
	using Chart = DravoTec.WinForms.Chart;

	public class AnnotationTests
	{
		/// <summary>A chart whose mouse is driven by the test, through the chart's own handlers.</summary>
		class MouseChart : Chart
		{
			public void Drag(Point from, Point to)
			{
				// The order is a move with no button held, press, move with the left button held,
				// then release, all at the given points.
				OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, from.X, from.Y, 0));
				OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
				OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
				OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
			}
		}

		static Annotations Attach(Chart chart)
		{
			Annotations annotations = new Annotations();
			annotations.Chart = chart;
			annotations.EnableUI = true;
			return annotations;
		}

		/// <summary>
		/// Every box is 40 by 30. For example, Box(annotations, 50, 50, …) spans x 50 to 90 and y
		/// 50 to 80.
		/// </summary>
		static AnnotationRectangle Box(Annotations annotations, int left, int top, Color color)
		{
			AnnotationRectangle box = new AnnotationRectangle();
			box.Left = left;
			box.Top = top;
			box.Width = 40;
			box.Height = 30;
			box.Color = color;
			annotations.List.Add(box);
			return box;
		}

		[Fact]
		public void DraggingAnAnnotationHitsItAndMovesIt()
		{
			MouseChart chart = new MouseChart();
			Annotations annotations = Attach(chart);
			AnnotationRectangle box = Box(annotations, 50, 50, Color.Orange);

			Assert.Same(box, annotations.HitTest(60, 60));
			// The drag offset is (30, 20), so the corner at (50, 50) moves to (80, 70).
			chart.Drag(new Point(60, 60), new Point(90, 80));

			Assert.Equal(new Point(80, 70), new Point(box.Left, box.Top));
			// The moved box spans x 80 to 120, so (60, 60) now hits nothing.
			Assert.Null(annotations.HitTest(60, 60));
		}

		[Fact]
		public void ATransparentAnnotationIsHitOnItsBorderOnly()
		{
			Annotations annotations = Attach(new Chart());
			AnnotationRectangle box = Box(annotations, 50, 50, Color.Transparent);

			// With a transparent fill, (70, 65) inside the box misses, while (51, 65), one pixel
			// inside the left edge at x 50, hits.
			Assert.Null(annotations.HitTest(70, 65));
			Assert.Same(box, annotations.HitTest(51, 65));
		}

		[Fact]
		public void DrawingWithANewObjectTypeCreatesItFromPressToRelease()
		{
			MouseChart chart = new MouseChart();
			Annotations annotations = Attach(chart);
			AnnotationObject created = null;
			annotations.ObjectCreated += (s, e) => created = e.Object;
			annotations.NewObjectType = typeof(AnnotationCircle);

			// From (10, 10) to (60, 40) gives the width 50 and height 30 checked below. The type
			// is cleared after this one object.
			chart.Drag(new Point(10, 10), new Point(60, 40));

			Assert.IsType<AnnotationCircle>(created);
			Assert.Equal(new Rectangle(10, 10, 50, 30), new Rectangle(created.Left, created.Top, created.Width, created.Height));
			Assert.Null(annotations.NewObjectType);
		}

		[Fact]
		public void TheToolbarsBringToFrontCommandMovesTheSelectionToTheTop()
		{
			MouseChart chart = new MouseChart();
			Annotations annotations = Attach(chart);
			AnnotationRectangle lower = Box(annotations, 50, 50, Color.Orange);
			Box(annotations, 60, 60, Color.Blue);
			// A drag of zero length at (52, 52) selects only the first box, because the second
			// starts at 60.
			chart.Drag(new Point(52, 52), new Point(52, 52));

			annotations.Commands.Execute((int)AnnCommandID.BringToFront, 0);

			// Bringing the selection to front moves it from index 0 to the last index of the two
			// entries.
			Assert.Same(lower, annotations.List[1]);
		}

		[Fact]
		public void TheToolbarFlipsAPolygonInPlaceAndLocksAndUnlocksIt()
		{
			MouseChart chart = new MouseChart();
			Annotations annotations = Attach(chart);
			AnnotationPolygon polygon = new AnnotationPolygon(new[] { new Point(100, 100), new Point(140, 100), new Point(100, 130) });
			annotations.List.Add(polygon);
			// The click at (105, 105) lies inside the triangle and selects it for the commands
			// below.
			chart.Drag(new Point(105, 105), new Point(105, 105));

			annotations.Commands.Execute((int)AnnCommandID.FlipHorizontal, 0);
			// Each y becomes 230 minus y, mirrored within the bounds 100 to 130. The x values stay
			// the same.
			Assert.Equal(new[] { new Point(100, 130), new Point(140, 130), new Point(100, 100) }, polygon.Vertices);

			// Lock toggles: the first run clears AllowMove, and the second restores it.
			annotations.Commands.Execute((int)AnnCommandID.Lock, 0);
			Assert.False(polygon.AllowMove);
			annotations.Commands.Execute((int)AnnCommandID.Lock, 0);
			Assert.True(polygon.AllowMove);
		}

		[Fact]
		public void TheDesignersRoundTripRestoresTheChartsAnnotations()
		{
			Chart chart = new Chart();
			Annotations annotations = Attach(chart);
			Box(annotations, 50, 50, Color.Orange);
			annotations.List.Add(new AnnotationText("note"));
			IDesignHost designer = new ChartDesigner();

			// With two arguments the designer returns the saved stream. Given the stream as a
			// third argument, it loads the chart into copy.
			MemoryStream saved = designer.SerializeObject(chart, typeof(Chart));
			Chart copy = new Chart();
			designer.SerializeObject(copy, typeof(Chart), saved);

			AnnotationList loaded = ((Annotations)copy.Extensions[0]).List;
			Assert.Equal(2, loaded.Count);
			Assert.Equal(new Rectangle(50, 50, 40, 30), new Rectangle(loaded[0].Left, loaded[0].Top, loaded[0].Width, loaded[0].Height));
			Assert.Equal(Color.Orange.ToArgb(), loaded[0].Color.ToArgb());
			Assert.Equal("note", ((AnnotationText)loaded[1]).Text);
		}
	}
}
