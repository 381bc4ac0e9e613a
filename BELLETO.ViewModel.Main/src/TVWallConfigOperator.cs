/*
 * Coordinates the TV wall configuration screen by holding one layout assist and lazily building
 * three sub-operators from it: the wall layout, the multi-decoder operator and the decoder entity
 * operator. Each is created on first get, and CleanData releases all three so the next access
 * starts fresh.
 */
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using System.Windows;
using Application = System.Windows.Application;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 电视墙配置运算器
    /// <para></para> 依赖解码器实体数据
    /// </summary>
    public class TVWallConfigOperator : OperatorControl
    {
        private readonly MTVWallLayoutAssist _tvWallLayoutA;

        /// <summary>
        /// 电视墙配置运算器
        /// </summary>
        /// <param name="tvWallLayoutA">电视墙布局助手</param>
        public TVWallConfigOperator(MTVWallLayoutAssist tvWallLayoutA)
        {
            _tvWallLayoutA = tvWallLayoutA;
        }

        private TVWallLayoutOperator _tvWallLayoutOper;
        /// <summary>
        /// 电视墙布局操作者
        /// </summary>
        public TVWallLayoutOperator TVWallLayoutOper
        {
            // ContentModels.Config is read only here, on first access, so later changes to it do
            // not reach an instance that already exists.
            get { return _tvWallLayoutOper ?? (_tvWallLayoutOper = new TVWallLayoutOperator(_tvWallLayoutA,ContentModels.Config)); }
            // Assigning null is allowed; the next get then builds a new operator.
            set { _tvWallLayoutOper = value; NotifyChange(); }
        }

        private MultiDecoderOperator _multiDecoderOper;
        /// <summary>
        /// 多实体(解码器)操作者
        /// </summary>
        public MultiDecoderOperator MultiDecoderOper
        {

            get { return _multiDecoderOper ?? (_multiDecoderOper = new MultiDecoderOperator(ContentModels.Config, _tvWallLayoutA)); }
            set { _multiDecoderOper = value; NotifyChange(); }
        }

        EntityOperator _decoderOper;
        /// <summary>
        /// 多实体(解码器)操作者
        /// </summary>
        public EntityOperator DecoderOper
        {
            get { return _decoderOper ?? (_decoderOper = new EntityOperator(EntityTypes.Decoder, "TVWallDecoder")); }
            set { _decoderOper = value; NotifyChange(); }
        }

        public override void CleanData()
        {
            // The fields are checked instead of the properties, because reading a property would
            // create an operator just to clean it.
            if (_decoderOper != null) _decoderOper.CleanData();
            if (_tvWallLayoutOper != null) _tvWallLayoutOper.CleanData();
            if (_multiDecoderOper != null) _multiDecoderOper.CleanData();
            // Clearing the fields after cleaning makes each property getter build a new operator
            // on its next read.
            _decoderOper = null;
            _tvWallLayoutOper = null;
            _multiDecoderOper = null;
        }

    }

}
