attribute vec3 position;
attribute vec3 normal;
attribute vec2 texCoord;
uniform mat4 projectionView;
uniform mat4 model;
varying vec3 worldPosition;
varying vec3 worldNormal;
varying vec2 uv;

void main()
{
    vec4 world = model * vec4(position, 1.0);
    worldPosition = world.xyz;
    worldNormal = mat3(model) * normal;
    uv = texCoord;
    gl_Position = projectionView * world;
}
