using System;
using System.Collections.Generic;
using System.Linq;
using Solribex.Mathematics.Model.Algebra.DoublePrecision;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.OpenGL.OpenGLES;

namespace Solribex.Presentation.View.Components.Primitives.OpenGL.Components.StackLayers
{
    /// <summary>
    /// The vehicles on the map with their implements and sections. A vehicle keeps its index while
    /// others are removed; the one added last is the selected one.
    /// </summary>
    public class LayerVehicles
    {
        private static readonly Paint VehiclePaint = new Paint(1, new Color(0, 0, 1), true);
        private static readonly Paint SectionOnPaint = new Paint(1, new Color(0, 1, 0), true);
        private static readonly Paint SectionOffPaint = new Paint(1, new Color(1, 0, 0), true);
        private static readonly Paint FloorLinePaint = new Paint(1, new Color(1, 1, 0), false);

        /// <summary>Metres a floor line reaches ahead of and behind its section.</summary>
        private const double FloorLineReach = 50;

        private readonly List<Vehicle> vehicles = new List<Vehicle>();
        private bool floorLines;

        public class Vehicle
        {
            public VehicleDrawable Drawable { get; } = new VehicleDrawable();

            public bool Visible { get; set; } = true;
        }

        public class VehicleDrawable
        {
            public Position2D Position { get; set; }

            /// <summary>Degrees clockwise from north.</summary>
            public double Heading { get; set; }

            public List<Implement> Implements { get; } = new List<Implement>();
        }

        /// <summary>
        /// An implement Deslocamento metres behind its vehicle; section i stands SectionOffsets[i]
        /// metres right of its centre line (left when negative), SectionWidths[i] wide and
        /// SectionLength long along the heading.
        /// </summary>
        public class Implement
        {
            public float Deslocamento { get; set; }
            public float[] SectionOffsets { get; set; }
            public float[] SectionWidths { get; set; }
            public bool[] SectionStatus { get; set; }
            public float SectionLength { get; set; }

            public bool GetCurrentStatusFromSection(int section) => SectionStatus[section];
        }

        public Vehicle SelectedVehicle { get; private set; }

        public IEnumerable<Vehicle> Vehicles => vehicles.Where(v => v != null);

        public int AddVehicle(Position2D position, double heading)
        {
            SelectedVehicle = new Vehicle { Drawable = { Position = position, Heading = heading } };
            vehicles.Add(SelectedVehicle);
            return vehicles.Count - 1;
        }

        public void RemoveSpecificVehicle(int index)
        {
            if (vehicles[index] == SelectedVehicle)
                SelectedVehicle = null;
            vehicles[index] = null;
        }

        public void ShowHideSpecificVehicle(int index, bool show) => vehicles[index].Visible = show;

        public void CreateVehicleImplement(int index, float deslocamento, float[] sectionOffsets, float[] sectionWidths, bool[] sectionStatus, float sectionLength)
            => vehicles[index].Drawable.Implements.Add(new Implement
            {
                Deslocamento = deslocamento, SectionOffsets = sectionOffsets, SectionWidths = sectionWidths,
                SectionStatus = sectionStatus, SectionLength = sectionLength
            });

        public void RemoveAllImplements()
        {
            foreach (var vehicle in Vehicles)
                vehicle.Drawable.Implements.Clear();
        }

        public void SetStatusFromSectionFromSelectedVehicle(int implement, int section, bool status)
            => SelectedVehicle.Drawable.Implements[implement].SectionStatus[section] = status;

        public void UpdateSelectedVehicleFloorLines(bool update) => floorLines = update;

        public void MoveSelectedVehicle(Position2D position)
        {
            if (SelectedVehicle != null)
                SelectedVehicle.Drawable.Position = position;
        }

        /// <summary>
        /// Hands each visible vehicle, its sections and, for the selected one with floor lines on,
        /// the track line under each section to draw, in metres.
        /// </summary>
        public void Draw(Func<Position2D, Point2D> toMetres, Action<int, Point2D[], Paint> draw)
        {
            foreach (var vehicle in Vehicles.Where(v => v.Visible))
            {
                var origin = toMetres(vehicle.Drawable.Position);
                var heading = vehicle.Drawable.Heading * Math.PI / 180;
                // Metres ahead along the heading and to its right, from the vehicle's position.
                Point2D At(double ahead, double right)
                    => new Point2D(origin.X + ahead * Math.Sin(heading) + right * Math.Cos(heading),
                                   origin.Y + ahead * Math.Cos(heading) - right * Math.Sin(heading));

                draw(GL.TRIANGLE_FAN, new[] { At(2, 0), At(-1, 1.5), At(-1, -1.5) }, VehiclePaint);
                foreach (var implement in vehicle.Drawable.Implements)
                    for (var i = 0; i < implement.SectionStatus.Length; i++)
                    {
                        double front = -implement.Deslocamento, back = front - implement.SectionLength;
                        double centre = implement.SectionOffsets[i], half = implement.SectionWidths[i] / 2;
                        if (floorLines && vehicle == SelectedVehicle)
                            draw(GL.LINES, new[] { At(front + FloorLineReach, centre), At(back - FloorLineReach, centre) }, FloorLinePaint);
                        draw(GL.TRIANGLE_FAN, new[] { At(front, centre - half), At(front, centre + half), At(back, centre + half), At(back, centre - half) },
                             implement.SectionStatus[i] ? SectionOnPaint : SectionOffPaint);
                    }
            }
        }
    }
}
