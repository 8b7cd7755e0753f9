// Stand-in for the host program's mesh data container (VirtualLabAPI.Core.Numerics.MeshDataContainer): field data
// (direction, Jones vector, field scaling, energy factor, absorption, interface response) on the nodes of a mesh.
using System;
using System.Linq;

namespace VirtualLabAPI.Core.Numerics
{
    /// <summary>The nodes (positions) of a mesh.</summary>
    [Serializable]
    public class Mesh
    {
        readonly Vector3D[] _positions;

        public Mesh(Vector3D[] positions) { _positions = positions; }

        public int NumberOfNodes { get { return _positions.Length; } }

        public Vector3D GetNodePosition(int index) { return _positions[index]; }
    }

    /// <summary>
    /// Field data on mesh nodes, in the coordinate system of the surface it belongs to. The electric field of node i is
    /// FieldScaling[i]·Field[i]·EnergyConservation[i]·|kz_ref/kz_i|·Absorption[i]·InterfaceResponse[i] in the local
    /// polarisation basis of its direction.
    /// </summary>
    [Serializable]
    public class MeshDataContainer
    {
        readonly Mesh _mesh;
        readonly Vector3D[] _directions;
        readonly VectorC[] _fields;
        readonly Matrix2x2C[] _fieldScaling;
        readonly double[] _energyConservation;
        readonly double[] _absorption;
        readonly Complex[] _interfaceResponse;

        public MeshDataContainer(double wavelength, Vector3D[] positions, Vector3D[] directions, VectorC[] fields, double[] energyConservation, int indexChiefRay = 0)
        {
            Wavelength = wavelength;
            _mesh = new Mesh(positions);
            _directions = directions;
            _fields = fields;
            _energyConservation = energyConservation;
            _fieldScaling = positions.Select(p => new Matrix2x2C(Complex.One)).ToArray();
            _absorption = positions.Select(p => 1.0).ToArray();
            _interfaceResponse = positions.Select(p => Complex.One).ToArray();
            IndexChiefRay = indexChiefRay;
        }

        public double Wavelength { get; private set; }
        public int IndexChiefRay { get; private set; }

        public Mesh GetMesh() { return _mesh; }
        public Vector3D[] GetDirectionAtNodeData() { return _directions; }
        public VectorC[] GetFieldAtNodeData() { return _fields; }
        public Matrix2x2C[] GetFieldScalingAtNodeData() { return _fieldScaling; }
        public double[] GetEnergyConservationFactor() { return _energyConservation; }
        public double[] GeAbsorptionAtNodeData() { return _absorption; }
        public Complex[] GetComplexInterfaceResponse() { return _interfaceResponse; }
    }
}
