// The colorizer: recolours the finished frame in the four palette colours, from the darkest
// tone (colorA) to the lightest (colorD). ps_uniforms_vec4[i].x holds the effect's float
// parameters colorA_r, colorA_g, colorA_b, colorB_r, ... colorD_b in that order.
#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform vec4 ps_uniforms_vec4[12];
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec4 color = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
    float tone = dot(color.rgb, vec3(0.299, 0.587, 0.114)) / max(color.a, 0.001);
    vec3 shade = vec3(ps_uniforms_vec4[9].x, ps_uniforms_vec4[10].x, ps_uniforms_vec4[11].x);
    if (tone < 0.25)
        shade = vec3(ps_uniforms_vec4[0].x, ps_uniforms_vec4[1].x, ps_uniforms_vec4[2].x);
    else if (tone < 0.5)
        shade = vec3(ps_uniforms_vec4[3].x, ps_uniforms_vec4[4].x, ps_uniforms_vec4[5].x);
    else if (tone < 0.75)
        shade = vec3(ps_uniforms_vec4[6].x, ps_uniforms_vec4[7].x, ps_uniforms_vec4[8].x);
    gl_FragColor = vec4(shade * color.a, color.a);
}
