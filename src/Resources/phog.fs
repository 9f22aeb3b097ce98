precision mediump float;
uniform vec3 lightPos;
uniform sampler2D difuseMap;
uniform vec4 difuseColor;
varying vec3 worldPosition;
varying vec3 worldNormal;
varying vec2 uv;

void main()
{
    vec3 toLight = normalize(lightPos - worldPosition);
    float diffuse = max(dot(normalize(worldNormal), toLight), 0.0);
    vec4 colour = texture2D(difuseMap, uv) * difuseColor;
    gl_FragColor = vec4(colour.rgb * (0.3 + 0.7 * diffuse), colour.a);
}
